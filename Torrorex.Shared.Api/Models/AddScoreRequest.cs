/*
 * Request carrying a score amount to add, plus user name and password.
 */
namespace Torrorex.Shared.Api.Models
{
    public class AddScoreRequest
    {
        public AddScoreRequest()
        {
        }

        public int ScoreGift { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
