namespace Syberex.Core.Annotations
{
	using System;
	/// <summary>
	/// Indicates that this collection can have any item null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method |
					AttributeTargets.Property |
					AttributeTargets.Field |
					AttributeTargets.Delegate |
					AttributeTargets.Parameter)]
	public sealed class ItemCanBeNullAttribute : Attribute
	{
	}
}
