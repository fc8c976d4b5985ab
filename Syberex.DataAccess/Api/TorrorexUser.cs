/*
 * Holds a user's full name, user name and password as plain settable properties.
 */
namespace Syberex.DataAccess.Api
{
	public class TorrorexUser
	{
		public TorrorexUser() { }

		public string FullName { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
	}
}
