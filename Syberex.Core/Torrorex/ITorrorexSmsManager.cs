/*
 * Declares sending a text message to a phone number, and an availability check.
 */
namespace Syberex.Core.Torrorex
{
    public interface ITorrorexSmsManager
    {
        void SendTextMessage(string phoneNumber, string message);

        bool CanSendSms();
    }
}
