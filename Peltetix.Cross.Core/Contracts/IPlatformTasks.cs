namespace Peltetix.Cross.Core.Contracts
{
    /// <summary>
    /// interface for platform depends tasks
    /// </summary>
    public interface IPlatformTasks
    {
        /// <summary>
        /// check if specific app is available
        /// </summary>
        /// <param name="packageName"></param>
        /// <returns></returns>
        bool IsAppAvailable(string packageName);
    }
}
