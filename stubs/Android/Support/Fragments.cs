// Stand-in for the support library's fragments: a fragment manager running transactions at once,
// fragments following their activity's lifecycle, and dialog fragments shown as dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal enum State { Initial, Created, Started, Resumed }

        internal State Lifecycle = State.Initial;

        public Fragment()
        {
        }

        public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool HasOptionsMenu { get; set; }
        public bool IsAdded => Activity != null;
        public bool IsResumed => Lifecycle == State.Resumed;
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        /// <summary>
        /// The activity's own manager here; on Android each fragment has a separate child manager,
        /// so child and top-level fragments share one list in this stub.
        /// </summary>
        public FragmentManager ChildFragmentManager => Activity?.SupportFragmentManager;
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Application.Context.Resources;

        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        /// <summary>Creates the fragment of this Java class name, with these arguments.</summary>
        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(Fragment).IsAssignableFrom(t) && Java.Lang.Class.FromType(t).Name == fname);
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Arguments = args;
            return fragment;
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnViewStateRestored(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Moves the fragment up its lifecycle as far as its activity has gone.</summary>
        internal virtual void MoveTo(State target, ViewGroup container)
        {
            if (Lifecycle == State.Initial && target >= State.Created)
            {
                OnAttach(Activity);
                // Saved state is never restored here: every lifecycle call gets null.
                OnCreate(null);
                View = OnCreateView(Activity.LayoutInflater, container, null);
                if (View != null)
                {
                    container?.AddView(View);
                    OnViewCreated(View, null);
                }
                OnActivityCreated(null);
                OnViewStateRestored(null);
                Lifecycle = State.Created;
            }
            if (Lifecycle == State.Created && target >= State.Started)
            {
                OnStart();
                Lifecycle = State.Started;
            }
            if (Lifecycle == State.Started && target >= State.Resumed)
            {
                OnResume();
                Lifecycle = State.Resumed;
            }
            if (Lifecycle == State.Resumed && target < State.Resumed)
            {
                OnPause();
                Lifecycle = State.Started;
            }
            if (Lifecycle == State.Started && target < State.Started)
            {
                OnStop();
                Lifecycle = State.Created;
            }
            if (Lifecycle == State.Created && target < State.Created)
            {
                if (View != null)
                {
                    OnDestroyView();
                    (View.Parent as ViewGroup)?.RemoveView(View);
                    View = null;
                }
                OnDestroy();
                OnDetach();
                Lifecycle = State.Initial;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() =>
            {
                foreach (var old in _manager.Fragments.Where(f => f.Id == containerViewId && f != fragment).ToList())
                    _manager.RemoveFragment(old);
                _manager.AddFragment(fragment, containerViewId, tag);
            });
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.AddFragment(fragment, containerViewId, tag));
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.AddFragment(fragment, 0, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _operations.Add(() => _manager.RemoveFragment(fragment));
            return this;
        }

        /// <summary>
        /// Ignored in this stub: nothing goes on a back stack, so back does not undo the
        /// transaction.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) => this;

        /// <summary>
        /// Animations are ignored here.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        /// <summary>
        /// Runs the operations at once and always returns 0; Android queues them for the main
        /// thread and returns the back stack entry's id, or a negative number when the transaction
        /// was not added to the back stack.
        /// </summary>
        public int Commit()
        {
            foreach (var operation in _operations)
                operation();
            ActivityThread.NotifyScreenChanged();
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly List<Fragment> _fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public IList<Fragment> Fragments => _fragments.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>
        /// A null tag matches the first untagged fragment here, where Android's findFragmentByTag
        /// gives null.
        /// </summary>
        public Fragment FindFragmentByTag(string tag) => _fragments.FirstOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => _fragments.LastOrDefault(f => f.Id == id);

        /// <summary>
        /// Always true, since commits have already run; Android returns whether any transaction was
        /// pending.
        /// </summary>
        public bool ExecutePendingTransactions() => true;

        internal void AddFragment(Fragment fragment, int containerId, string tag)
        {
            // Adding a fragment that is already added does nothing here; Android throws
            // IllegalStateException.
            if (_fragments.Contains(fragment))
                return;
            fragment.Activity = _activity;
            fragment.Id = containerId;
            fragment.Tag = tag;
            _fragments.Add(fragment);
            fragment.MoveTo(_activity.FragmentState, containerId == 0 ? null : _activity.FindViewById<ViewGroup>(containerId));
            if (fragment.HasOptionsMenu)
                _activity.InvalidateOptionsMenu();
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (!_fragments.Remove(fragment))
                return;
            fragment.MoveTo(Fragment.State.Initial, null);
            fragment.Activity = null;
        }

        internal void DispatchState(Fragment.State state)
        {
            foreach (var fragment in _fragments.ToList())
                fragment.MoveTo(state, fragment.Id == 0 ? null : _activity.FindViewById<ViewGroup>(fragment.Id));
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _fragmentManager;

        internal Fragment.State FragmentState { get; private set; } = Fragment.State.Created;

        public FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(FragmentState = Fragment.State.Started);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SupportFragmentManager.DispatchState(FragmentState = Fragment.State.Resumed);
        }

        protected override void OnPause()
        {
            SupportFragmentManager.DispatchState(FragmentState = Fragment.State.Started);
            base.OnPause();
        }

        protected override void OnStop()
        {
            SupportFragmentManager.DispatchState(FragmentState = Fragment.State.Created);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.DispatchState(FragmentState = Fragment.State.Initial);
            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var shown = base.OnCreateOptionsMenu(menu);
            foreach (var fragment in SupportFragmentManager.Fragments.Where(f => f.HasOptionsMenu && f.View?.IsShown != false))
                fragment.OnCreateOptionsMenu(menu, MenuInflater);
            return shown;
        }

        protected override bool DispatchOptionsItemSelected(IMenuItem item)
            => SupportFragmentManager.Fragments.Where(f => f.HasOptionsMenu).Any(f => f.OnOptionsItemSelected(item));
    }

    /// <summary>A fragment that shows its dialog while it is started.</summary>
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        public void Dismiss()
        {
            Dialog?.Dismiss();
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        internal override void MoveTo(State target, ViewGroup container)
        {
            var wasCreated = Lifecycle >= State.Created;
            base.MoveTo(target, container);
            if (!wasCreated && Lifecycle >= State.Created)
            {
                Dialog = OnCreateDialog(null);
                Dialog.Cancelable = Cancelable;
                Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
                Dialog.DismissEvent += (s, e) =>
                {
                    OnDismiss(Dialog);
                    FragmentManager?.BeginTransaction().Remove(this).Commit();
                };
            }
            if (Dialog != null)
            {
                Dialog.Cancelable = Cancelable;
                // The dialog stays shown when the fragment stops and is dismissed only when it is
                // destroyed; Android's DialogFragment hides it in onStop and shows it again in
                // onStart.
                if (Lifecycle >= State.Started && !Dialog.IsShowing)
                    Dialog.Show();
                else if (Lifecycle < State.Created)
                    Dialog.Dismiss();
            }
        }
    }

    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm)
        {
            Manager = fm;
        }

        protected FragmentPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        internal FragmentManager Manager { get; }

        public abstract Fragment GetItem(int position);
    }

    public static class NotificationCompat
    {
        public const int VisibilityPublic = 1;
        public const int PriorityMax = 2;

        public class Style : Java.Lang.Object
        {
        }

        public class Action : Java.Lang.Object
        {
            /// <summary>
            /// The icon is dropped here.
            /// </summary>
            public Action(int icon, string title, PendingIntent intent)
            {
                Title = title;
                Intent = intent;
            }

            public string Title { get; }
            public PendingIntent Intent { get; }

            public class Builder : Java.Lang.Object
            {
                private readonly Action _action;

                public Builder(int icon, string title, PendingIntent intent)
                {
                    _action = new Action(icon, title, intent);
                }

                public Action Build() => _action;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            /// <summary>
            /// Visibility, color, time, priority, auto-cancel, icons and style are dropped in this
            /// stub; only title, text, content intent, ongoing and actions reach the notification.
            /// </summary>
            public Builder SetVisibility(int visibility) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) { _notification.Ongoing = ongoing; return this; }
            public Builder SetStyle(Style style) => this;

            public Builder AddAction(Action action)
            {
                _notification.Actions.Add(Tuple.Create(action.Title, action.Intent));
                return this;
            }

            public Notification Build() => _notification;
        }
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content;

    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}
