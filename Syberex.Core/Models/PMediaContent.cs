/*
 * Base model for playable media: identifiers, text, link and duration fields, plus two derived
 * display strings.
 */
namespace Syberex.Core.Models
{
    public abstract class PMediaContent
    {
        protected PMediaContent()
        {
        }

        public int ContentId { get; set; }
        public string Title { get; set; }
        public string Duration { get; set; }
        public int RealDuration { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string MadahName { get; set; }

        public string SubTitle
        {
            // Joins the name and the duration text, e.g. "Ali" and "05:30" give "Ali - 05:30".
            get { return $"{MadahName} - {Duration}"; }
        }

        public string PhotoName
        {
            // Uses the numeric MadahId as the photo name, so 42 becomes "42".
            get { return MadahId.ToString(); }
        }

        public int MadahId { get; set; }
    }
}
