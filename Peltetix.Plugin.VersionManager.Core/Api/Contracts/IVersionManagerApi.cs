/*
 * Declares the Refit HTTP contract: a single POST to /General/CheckVersion whose request object is
 * sent as the body.
 */
namespace Peltetix.Plugin.VersionManager.Core.Api.Contracts
{
    using Refit;
    using System.Threading.Tasks;
    using Models;

    public interface IVersionManagerApi
    {
        [Post("/General/CheckVersion")]
        Task<CheckVersionResponse> CheckVersion([Body]CheckVersionRequest request);
    }
}
