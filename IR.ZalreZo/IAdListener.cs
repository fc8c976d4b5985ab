/*
 * Maps the Java listener interface to managed code, so a managed class can receive its four
 * callbacks. Each Register attribute ties a method to its Java name and JNI signature, and names
 * the IAdListenerInvoker method that supplies the native callback delegate.
 */
using System;
using Android.Runtime;

namespace IR.ZalreZo {

	/// <java-name>
	/// ir/callarix/client/AdListener
	/// </java-name>
	[global::Android.Runtime.Register ("ir/callarix/client/AdListener", "", "IR.ZalreZo.IAdListenerInvoker")]
	public interface IAdListener : global::Android.Runtime.IJavaObject, IDisposable {

		[global::Android.Runtime.Register ("onAdFailedToLoad", "()V", "GetOnAdFailedToLoadHandler:IR.ZalreZo.IAdListenerInvoker, ZalreZo")]
		void OnAdFailedToLoad ();

		[global::Android.Runtime.Register ("onAdLoaded", "()V", "GetOnAdLoadedHandler:IR.ZalreZo.IAdListenerInvoker, ZalreZo")]
		void OnAdLoaded ();

		/// <summary>
		/// The Java JSONObject argument arrives as a managed Org.Json.JSONObject wrapper around the
		/// same Java object.
		/// </summary>
		[global::Android.Runtime.Register ("onMessageReceive", "(Lorg/json/JSONObject;)V", "GetOnMessageReceive_Lorg_json_JSONObject_Handler:IR.ZalreZo.IAdListenerInvoker, ZalreZo")]
		void OnMessageReceive (global::Org.Json.JSONObject p0);

		[global::Android.Runtime.Register ("onRemoveAdsRequested", "()V", "GetOnRemoveAdsRequestedHandler:IR.ZalreZo.IAdListenerInvoker, ZalreZo")]
		void OnRemoveAdsRequested ();

	}
}
