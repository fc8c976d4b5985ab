/*
 * Carries a user name and password pair that the constructor sets once and that is read-only
 * outside the class.
 */
namespace Syberex.DataAccess.Api
{
	public class TorrorexLoginInfo
	{
		public TorrorexLoginInfo(string username, string password)
		{
			UserName = username;
			Password = password;
		}                      

		public string UserName { get; private set; }
		public string Password { get; private set; }
	}
}
