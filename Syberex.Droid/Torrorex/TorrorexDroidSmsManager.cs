/*
 * Sends a text through the default SmsManager with no sent or delivery intents; sending counts as
 * possible whenever a default manager exists.
 */
using Android.Telephony;
using Syberex.Core.Torrorex;

namespace Syberex.Droid.Torrorex
{
    /// <summary>Texts through the device's SMS manager.</summary>
    public class TorrorexDroidSmsManager : ITorrorexSmsManager
    {
        public void SendTextMessage(string phoneNumber, string message) => SmsManager.Default.SendTextMessage(phoneNumber, null, message, null, null);

        public bool CanSendSms() => SmsManager.Default != null;
    }
}
