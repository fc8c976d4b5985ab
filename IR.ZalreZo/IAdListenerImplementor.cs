/*
 * Adapts the four Java listener callbacks to .NET event handlers. Construction creates a Java peer
 * of the registered class, and Java then calls back into the matching method. That method forwards
 * to its handler field with the stored sender and does nothing when the field is null.
 */
using System;

using Android.Runtime;

namespace IR.ZalreZo
{
	[Register ("mono/ir/callarix/client/AdListenerImplementor")]
	internal sealed class IAdListenerImplementor : global::Java.Lang.Object, global::IR.ZalreZo.IAdListener {

		/// <summary>
		/// Passed as sender to every handler, so subscribers see this object rather than the
		/// adapter.
		/// </summary>
		object sender;

		public IAdListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/ir/callarix/client/AdListenerImplementor", "()V"),
			global::Android.Runtime.JniHandleOwnership.TransferLocalRef)
		{
			// Completes the Java construction begun in the base call; the peer is only ready for
			// Java callbacks after this.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		public global::System.EventHandler OnAdFailedToLoadHandler;
		public void OnAdFailedToLoad ()
		{
			// Copying the field first stops a concurrent unsubscribe from nulling it between the
			// check and the call.
			global::System.EventHandler handler = OnAdFailedToLoadHandler;
			if (handler != null)
				handler (this.sender, new global::System.EventArgs ());
		}

		public global::System.EventHandler OnAdLoadedHandler;
		public void OnAdLoaded ()
		{
			global::System.EventHandler handler = OnAdLoadedHandler;
			if (handler != null)
				handler (this.sender, new global::System.EventArgs ());
		}

		public global::System.EventHandler<MessageReceiveEventArgs> OnMessageReceiveHandler;
		public void OnMessageReceive (global::Org.Json.JSONObject p0)
		{
			global::System.EventHandler<MessageReceiveEventArgs> handler = OnMessageReceiveHandler;
			if (handler != null)
				handler (this.sender, new MessageReceiveEventArgs (p0));
		}

		public global::System.EventHandler OnRemoveAdsRequestedHandler;
		public void OnRemoveAdsRequested ()
		{
			global::System.EventHandler handler = OnRemoveAdsRequestedHandler;
			if (handler != null)
				handler (this.sender, new global::System.EventArgs ());
		}

		/// <summary>
		/// True only when all four handler fields are null; a single attached handler makes it
		/// false.
		/// </summary>
		internal static bool __IsEmpty (IAdListenerImplementor value)
		{
			return value.OnAdFailedToLoadHandler == null && value.OnAdLoadedHandler == null && value.OnMessageReceiveHandler == null && value.OnRemoveAdsRequestedHandler == null;
		}
	}
}
