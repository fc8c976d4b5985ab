/*
 * Declares the operations for checking network connectivity and whether a remote host can be
 * reached.
 */
namespace Syberex.DataAccess.Api
{
    using System.Threading.Tasks;

    [Android.Runtime.Preserve(AllMembers = true)]
    public interface ITorrorexNetworkService
    {
        Task<bool> IsConnectedAsync();

        Task<bool> IsHostReachableAsync();

        Task<bool> IsReachable();
    }
}
