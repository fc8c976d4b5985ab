/*
 * Response holding a single integer Id, set after parameterless construction.
 */
namespace Torrorex.Shared.Api.Models.Responses
{
    public class DeviceIdRespons
    {
        public DeviceIdRespons()
        {
        }

        public int Id { get; set; }
    }
}
