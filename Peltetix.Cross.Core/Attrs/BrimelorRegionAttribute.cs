using System;

namespace Peltetix.Cross.Core.Attrs
{
    /// <summary>
    /// attribute for navigation between views and vm
    /// if you set name for the attribute navigation will be create
    /// with name
    /// </summary>
    public class BrimelorRegionAttribute : Attribute
    {
        /// <summary>
        /// ctor
        /// </summary>
        public BrimelorRegionAttribute()
        {
            // A null name is the default; only an explicitly set name changes how the navigation
            // is created.
            Name = null;
        }

        /// <summary>
        /// region name
        /// </summary>
        public string Name
        {
            get; set;
        }
    }
}
