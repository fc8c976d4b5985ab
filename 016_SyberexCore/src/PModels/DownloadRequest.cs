namespace Syberex.Core.PModels
{
    public class DownloadRequest
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int MadahId { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// MadahiId and MadahId are separate fields.
        /// </summary>
        public int MadahiId { get; set; }
        public string Duration { get; set; }
        public string MadahName { get; set; }
    }
}
