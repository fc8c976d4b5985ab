namespace Syberex.Core.Annotations
{
	using System;

	/// <summary>
	/// Indicates that this parameter holds the name of a parameter of the invoking method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class InvokerParameterNameAttribute : Attribute
	{
	}
}
