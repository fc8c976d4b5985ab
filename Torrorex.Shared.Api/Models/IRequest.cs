/*
 * Contract for request models that carry an application identifier.
 */
using System;

namespace Torrorex.Shared.Api.Models
{
    public interface IRequest
    {
        Int32 AppId { get; set; }
    }
}
