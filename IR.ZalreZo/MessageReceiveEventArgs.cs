/*
 * Carries the JSONObject from an onMessageReceive callback to handlers.
 */
using System;
using Org.Json;

namespace IR.ZalreZo
{
	public class MessageReceiveEventArgs : EventArgs
	{
		JSONObject p0;

		public MessageReceiveEventArgs (JSONObject p0)
		{
			this.p0 = p0;
		}
	}
}
