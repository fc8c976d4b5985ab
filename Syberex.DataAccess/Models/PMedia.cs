/*
 * Media content items as plain data. SubTitle joins MadahName and Duration, for example "Name -
 * 03:20", and PhotoName is MadahId as text. PAudioContent adds nothing to the base class.
 */
namespace Syberex.DataAccess.Models
{   
	
	public class PMediaContent
	{
		public PMediaContent() { }

		public int ContentId { get; set; }
		public string Title { get; set; }
		public string Duration { get; set; }
		public int RealDuration { get; set; }
		public string Description { get; set; }
		public string Url { get; set; }
		public string MadahName { get; set; } 
		public string SubTitle
		{
			get { return string.Format("{0} - {1}", MadahName, Duration); }
		}
		public string PhotoName
		{
			get { return MadahId.ToString(); }
		}

		public int MadahId { get; set; }

	}

	public class PAudioContent : PMediaContent
	{
		public PAudioContent() { }

	}

}
