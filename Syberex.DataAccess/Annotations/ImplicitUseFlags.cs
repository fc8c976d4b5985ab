using System;

// ReSharper disable InconsistentNaming
namespace Syberex.DataAccess.Annotations
{
  /// <summary>
  /// Specify what is meant to be used
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags 
  {
    /// <summary>
    /// Default refers to Itself, declared below; enum members may be used before their declaration,
    /// so Default equals 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    /// <summary>
    /// Members of an entity marked with an attribute are considered used
    /// </summary>
    Members = 2,
    /// <summary>
    /// An entity marked with an attribute and all its members considered used
    /// </summary>
    WithMembers = Itself | Members
  }

  /// <summary>
  /// Gives information about how implicit data used
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags 
  {
    /// <summary>
    /// Default is 1|2|4, which is 7; InstantiatedNoFixedConstructorSignature (8) is not part of it.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>
    /// Access an entity marked with an attribute
    /// </summary>
    Access = 1,
    /// <summary>
    /// Entity marked with an attribute will be assigned
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Entity instantiated when the entire assembly/type/procedure/whatever used
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Entity instantiated when the specific object used
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
