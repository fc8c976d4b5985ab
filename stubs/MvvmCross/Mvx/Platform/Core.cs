// Stand-in for MvvmCross.Platform.Core: the main-thread dispatcher that the platform registers.
using System;

namespace MvvmCross.Platform.Core
{
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public static class MvxMainThreadDispatch
    {
        /// <summary>Runs the action through the registered dispatcher, or at once when none is registered.</summary>
        public static void Run(Action action)
        {
            IMvxMainThreadDispatcher dispatcher;
            if (Mvx.TryResolve(out dispatcher))
                dispatcher.RequestMainThreadAction(action);
            else
                action();
        }
    }
}
