/*
 * Declares an async check whose boolean result says whether a host is reachable.
 */
using System.Threading.Tasks;

namespace Syberex.Core.Brimelor.Network
{
    public interface IBrimelorReachability
    {
        Task<bool> IsHostReachable(string host);
    }
}
