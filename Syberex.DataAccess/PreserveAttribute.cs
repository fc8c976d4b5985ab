namespace Syberex.DataAccess
{
    using System;

    // ReSharper disable once InconsistentNaming
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
