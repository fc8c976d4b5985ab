// Stand-in for Android.Runtime.PreserveAttribute: tells the linker to keep a type or member; there
// is no linker here, so it only marks.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
