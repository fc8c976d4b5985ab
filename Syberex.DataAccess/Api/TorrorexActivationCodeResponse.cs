/*
 * Holds an activation response: the activation code, any error messages and a status code.
 */
using System.Collections.Generic;

namespace Syberex.DataAccess.Api
{
	class TorrorexActivationCodeResponse
	{
		public int ActivationCode { get; set; }
		public IEnumerable<string> Errors { get; set; }
		public int StatusCode { get; set; }
	}
}
