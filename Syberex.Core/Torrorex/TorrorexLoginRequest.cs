namespace Syberex.Core.Torrorex
{
    /// <summary>
    /// The user name and password typed on the activation screen.
    /// </summary>
    public class TorrorexLoginRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
