namespace Syberex.Core.Annotations
{
	using System;

	/// <summary>
	/// Indicates that the marked method is used to notify that a property value has changed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
		public NotifyPropertyChangedInvocatorAttribute()
		{
		}

		/// <summary>
		/// The parameter name is null when the constructor without arguments is used.
		/// </summary>
		public NotifyPropertyChangedInvocatorAttribute(string parameterName)
		{
			ParameterName = parameterName;
		}

		public string ParameterName { get; private set; }
	}
}
