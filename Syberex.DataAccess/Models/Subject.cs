/*
 * Subject row in SQLite keyed by Id, with a required, unique title of at most 250 characters.
 */
using Android.Runtime;
using SQLite;
using Syberex.DataAccess.Enums;

namespace Syberex.DataAccess.Models
{ 
	[Preserve(AllMembers = true)]
	public class Subject
	{
		public Subject() { }

		[PrimaryKey]
		public int Id { get; set; }
		[MaxLength(250), NotNull, Unique]
		public string Title { get; set; }
		public MTypes Type { get; set; }
	} // class Subject
}
