namespace Peltetix.Cross.Core.Tasks.Contracts
{
    /// <summary>
    /// rate us task
    /// </summary>
    public interface IBrimelorRateUsTask
    {
        /// <summary>
        /// rate us task
        /// </summary>
        /// <returns></returns>
        bool RateUs(string where);
    }
}
