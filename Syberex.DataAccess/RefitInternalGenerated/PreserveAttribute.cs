using System;

using RefitInternalGenerated;

namespace RefitInternalGenerated
{
    /// <summary>
    /// Apply this attribute to your application classes to prevent them from being removed
    /// by the linker.
    /// </summary>
    [global::System.AttributeUsageAttribute (global::System.AttributeTargets.Class | 
        global::System.AttributeTargets.Struct | 
        global::System.AttributeTargets.Enum | 
        global::System.AttributeTargets.Constructor | 
        global::System.AttributeTargets.Method | 
        global::System.AttributeTargets.Property | 
        global::System.AttributeTargets.Field | 
        global::System.AttributeTargets.Event | 
        global::System.AttributeTargets.Interface | 
        global::System.AttributeTargets.Parameter | 
        global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : System.Attribute {
        
        //
        // Summary:
        //     Preserve all members in the class
        public bool AllMembers;
        //
        // Summary:
        //     Preserve parent hierarchy, used in Mono to prevent crashes with generics
        public bool Conditional;
    }
}
