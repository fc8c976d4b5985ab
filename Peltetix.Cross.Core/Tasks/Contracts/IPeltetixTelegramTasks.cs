namespace Peltetix.Cross.Core.Tasks.Contracts
{
    /// <summary>
    /// try for operate with telegram app
    /// </summary>
    public interface IPeltetixTelegramTasks
    {
        /// <summary>
        /// task for showing specific channel
        /// </summary>
        /// /// <returns>true if complete, false - otherwise</returns>
        bool ShowChannel(string channelName);

        /// <summary>
        /// task for sending message
        /// </summary>
        /// /// <returns>true if complete, false - otherwise</returns>
        bool SendMessage(string message);
    }
}
