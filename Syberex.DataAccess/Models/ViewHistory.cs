using System;
using SQLite;

namespace Syberex.DataAccess.Models
{
	/// <summary>
	/// One content the user has played, keyed by its content id, with where playback stopped.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class ViewHistory
	{
		public ViewHistory() { }

		[PrimaryKey]
		public int ContentId { get; set; }
		public int ParentId { get; set; }
		public string Title { get; set; }
		public string MadahName { get; set; }
		public string Duration { get; set; }
		public int RealDuration { get; set; }
		public string Url { get; set; }
		public string PhotoName { get; set; }
		public DateTime DateTime { get; set; }
		public int SeenPosition { get; set; }
	}
}
