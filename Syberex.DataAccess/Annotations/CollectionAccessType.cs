using System;

// ReSharper disable InconsistentNaming
namespace Syberex.DataAccess.Annotations
{
  /// <summary>
  /// Describes whether method or parameter handles Non-Empty collection only or can handle Empty collection
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// UpdatedContent is 4|2, so it is 6 and always includes ModifyExistingContent; None is zero,
    /// so testing it with HasFlag is always true.
    /// </summary>
    None = 0,
    /// <summary>
    /// Handling any collection
    /// </summary>
    Read = 1,
    /// <summary>
    ///  Modifying existing items of <b>non-empty</b> collection
    /// </summary>
    ModifyExistingContent = 2,
    /// <summary>
    /// Modifying existing items and changing collection size
    /// </summary>
    UpdatedContent = 4|ModifyExistingContent
  }
}
