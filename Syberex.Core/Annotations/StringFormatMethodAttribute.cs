namespace Syberex.Core.Annotations
{
	using System;

	/// <summary>
	/// Indicates that this method allows formatting strings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Delegate)]
	public sealed class StringFormatMethodAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Syberex.Core.Annotations.StringFormatMethodAttribute"/> class.
		/// </summary>
		/// <param name="formatParameterName">Format parameter name.</param>
		public StringFormatMethodAttribute(string formatParameterName)
		{
			// Names the parameter that holds the format string.
			FormatParameterName = formatParameterName;
		}

		/// <summary>
		/// Gets the format parameter name.
		/// </summary>
		public string FormatParameterName { get; private set; }
	}
}
