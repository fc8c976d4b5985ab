/*
 * Declares four enums describing assertion conditions, collection access, and implicit-use kinds
 * and targets; the three flag enums have composite members that are bitwise unions of their
 * single-bit members.
 */
namespace Syberex.Core.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0, IS_FALSE = 1, IS_NULL = 2, IS_NOT_NULL = 3
    }

    [System.Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// UpdatedContent is 6, which is bit 2 plus bit 4, so a flag test for ModifyExistingContent
        /// also succeeds on it.
        /// </summary>
        None = 0, Read = 1, ModifyExistingContent = 2, UpdatedContent = ModifyExistingContent | 4
    }

    [System.Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is 7 (1 | 2 | 4); it can name members declared after it because enum constants
        /// resolve regardless of order.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature, Access = 1, Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4, 
        InstantiatedNoFixedConstructorSignature = 8
    }

    [System.Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = ImplicitUseTargetFlags.Itself, Itself = 1, Members = 2, WithMembers = ImplicitUseTargetFlags.Itself | ImplicitUseTargetFlags.Members
    }
}
