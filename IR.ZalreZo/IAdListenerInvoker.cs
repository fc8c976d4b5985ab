/*
 * Wraps any Java object implementing the listener so managed code can call it as IAdListener, and
 * hosts the static callbacks through which Java reaches managed implementations. Managed calls
 * look up Java method IDs on the object's class and invoke them. The n_ methods receive Java
 * calls, find the managed object and forward to it. The constructor validates the handle and
 * captures its class before any call; Dispose releases that class reference.
 */
using System;

using Android.Runtime;

namespace IR.ZalreZo {

	/// <java-name>
	/// ir/callarix/client/AdListener
	/// </java-name>
	[global::Android.Runtime.Register ("ir/callarix/client/AdListener", DoNotGenerateAcw=true)]
	internal class IAdListenerInvoker : global::Java.Lang.Object, global::IR.ZalreZo.IAdListener {

		/// <summary>
		/// Resolved once, when the type initializes; Validate uses it to check incoming handles.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("ir/callarix/client/AdListener");

		IntPtr class_ref;

		public static IAdListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IAdListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor adopts the handle, so an object lacking the interface
		/// throws InvalidCastException instead of being wrapped.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "ir.callarix.client.AdListener"));
			return handle;
		}

		/// <summary>
		/// Zeroing class_ref after the delete makes a second Dispose skip the release.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IAdListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// Uses the object's runtime class, so method IDs resolve on the implementing class;
			// the local reference becomes global to outlive this JNI frame, then is freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Tells the base Java.Lang.Object which class its own JNI lookups belong to.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IAdListenerInvoker); }
		}

		static Delegate cb_onAdFailedToLoad;
		/// <summary>
		/// Builds the native callback delegate on first request and caches it, so every
		/// registration shares one instance.
		/// </summary>
		static Delegate GetOnAdFailedToLoadHandler ()
		{
			if (cb_onAdFailedToLoad == null)
				cb_onAdFailedToLoad = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnAdFailedToLoad);
			return cb_onAdFailedToLoad;
		}

		/// <summary>
		/// Finds the managed object for the Java this without taking ownership of the handle, then
		/// calls its OnAdFailedToLoad.
		/// </summary>
		static void n_OnAdFailedToLoad (IntPtr jnienv, IntPtr native__this)
		{
			global::IR.ZalreZo.IAdListener __this = global::Java.Lang.Object.GetObject<global::IR.ZalreZo.IAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnAdFailedToLoad ();
		}

		IntPtr id_onAdFailedToLoad;
		/// <summary>
		/// The method ID is looked up on first call and reused for this instance.
		/// </summary>
		public void OnAdFailedToLoad ()
		{
			if (id_onAdFailedToLoad == IntPtr.Zero)
				id_onAdFailedToLoad = JNIEnv.GetMethodID (class_ref, "onAdFailedToLoad", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAdFailedToLoad);
		}

		static Delegate cb_onAdLoaded;
		static Delegate GetOnAdLoadedHandler ()
		{
			if (cb_onAdLoaded == null)
				cb_onAdLoaded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnAdLoaded);
			return cb_onAdLoaded;
		}

		static void n_OnAdLoaded (IntPtr jnienv, IntPtr native__this)
		{
			global::IR.ZalreZo.IAdListener __this = global::Java.Lang.Object.GetObject<global::IR.ZalreZo.IAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnAdLoaded ();
		}

		IntPtr id_onAdLoaded;
		public void OnAdLoaded ()
		{
			if (id_onAdLoaded == IntPtr.Zero)
				id_onAdLoaded = JNIEnv.GetMethodID (class_ref, "onAdLoaded", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAdLoaded);
		}

		/// <summary>
		/// Same lazy caching as the other callbacks, with a third IntPtr for the JSONObject
		/// argument.
		/// </summary>
		static Delegate cb_onMessageReceive_Lorg_json_JSONObject_;
		static Delegate GetOnMessageReceive_Lorg_json_JSONObject_Handler ()
		{
			if (cb_onMessageReceive_Lorg_json_JSONObject_ == null)
				cb_onMessageReceive_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnMessageReceive_Lorg_json_JSONObject_);
			return cb_onMessageReceive_Lorg_json_JSONObject_;
		}

		static void n_OnMessageReceive_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::IR.ZalreZo.IAdListener __this = global::Java.Lang.Object.GetObject<global::IR.ZalreZo.IAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The argument is wrapped without ownership, so the Java caller keeps its reference.
			global::Org.Json.JSONObject p0 = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnMessageReceive (p0);
		}

		IntPtr id_onMessageReceive_Lorg_json_JSONObject_;
		public unsafe void OnMessageReceive (global::Org.Json.JSONObject p0)
		{
			if (id_onMessageReceive_Lorg_json_JSONObject_ == IntPtr.Zero)
				id_onMessageReceive_Lorg_json_JSONObject_ = JNIEnv.GetMethodID (class_ref, "onMessageReceive", "(Lorg/json/JSONObject;)V");
			// A single stack JValue holds the JSONObject reference for the JNI call.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onMessageReceive_Lorg_json_JSONObject_, __args);
		}

		static Delegate cb_onRemoveAdsRequested;
		static Delegate GetOnRemoveAdsRequestedHandler ()
		{
			if (cb_onRemoveAdsRequested == null)
				cb_onRemoveAdsRequested = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnRemoveAdsRequested);
			return cb_onRemoveAdsRequested;
		}

		static void n_OnRemoveAdsRequested (IntPtr jnienv, IntPtr native__this)
		{
			global::IR.ZalreZo.IAdListener __this = global::Java.Lang.Object.GetObject<global::IR.ZalreZo.IAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnRemoveAdsRequested ();
		}

		IntPtr id_onRemoveAdsRequested;
		public void OnRemoveAdsRequested ()
		{
			if (id_onRemoveAdsRequested == IntPtr.Zero)
				id_onRemoveAdsRequested = JNIEnv.GetMethodID (class_ref, "onRemoveAdsRequested", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onRemoveAdsRequested);
		}
	}
}
