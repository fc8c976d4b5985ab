// ReSharper disable InconsistentNaming
namespace Syberex.DataAccess.Annotations
{
  /// <summary>
  /// Describes dataflow possibility (go/no go decision)
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// It is known that condition is true
    /// </summary>
    IS_TRUE,
    /// <summary>
    /// It is known that condition is false 
    /// </summary>
    IS_FALSE,
    /// <summary>
    /// It is known that object is null
    /// </summary>
    IS_NULL,
    /// <summary>
    /// It is known that object is not null
    /// </summary>
    IS_NOT_NULL
  }
}
