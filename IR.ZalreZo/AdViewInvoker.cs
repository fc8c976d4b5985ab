/*
 * Gives the managed AdView a concrete type for wrapping Java AdView handles; ThresholdType points
 * base-class JNI lookups at this type.
 */
using System;

using Android.Runtime;

namespace IR.ZalreZo {

	/// <java-name>
	/// ir/callarix/client/AdView
	/// </java-name>
	[global::Android.Runtime.Register ("ir/callarix/client/AdView", DoNotGenerateAcw=true)]
	internal class AdViewInvoker : global::IR.ZalreZo.AdView {
		/// <summary>
		/// Adopts an existing Java handle according to transfer rather than creating a new Java
		/// object.
		/// </summary>
		public AdViewInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdViewInvoker); }
		}
	}
}
