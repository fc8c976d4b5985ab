/*
 * Task-based contract that records a user action with optional context ids and obtains the
 * server-side device id.
 */
using System.Threading.Tasks;
using Torrorex.Shared.Enums;

namespace Torrorex.Shared.Api.Services.Contracts
{
    public interface ITorrorexReportingRestService
    {
        Task TryRegisterAction(UserActions @event, string data = null, int? contentId = null,
            int? categoryId = null, int? subjectId = null);

        Task<int> GetServerSideDeviceId();
    }
}
