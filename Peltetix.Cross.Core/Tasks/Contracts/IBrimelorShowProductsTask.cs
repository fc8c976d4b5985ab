namespace Peltetix.Cross.Core.Tasks.Contracts
{
    /// <summary>
    /// interface for showing products in the stores 
    /// </summary>
    public interface IBrimelorShowProductsTask
    {
        /// <summary>
        /// shows every product of the developer 
        /// </summary>
        /// <param name="developerId"></param>
        /// <returns></returns>
        bool Show(string where, string developerId);
    }
}
