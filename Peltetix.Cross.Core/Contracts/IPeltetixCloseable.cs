namespace Peltetix.Cross.Core.Contracts
{
    /// <summary>
    /// for vm that can be closed
    /// </summary>
    public interface IPeltetixCloseable
    {
        /// <summary>
        /// A view model that implements this asks for its own view to be closed.
        /// </summary>
        void Close();
    }
}
