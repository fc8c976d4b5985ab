namespace Syberex.Core.Annotations
{
	using System;

	/// <summary>
	/// Indicates that the marked element will never have a null value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method |
					AttributeTargets.Property |
					AttributeTargets.Field |
					AttributeTargets.Event |
					AttributeTargets.Delegate |
					AttributeTargets.Parameter)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
