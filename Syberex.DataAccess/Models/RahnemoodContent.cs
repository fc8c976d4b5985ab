/*
 * Content row in SQLite whose Id the database assigns on insert. Title and content are required,
 * and the date is kept as plain text.
 */
using SQLite;
using Android.Runtime;

namespace Syberex.DataAccess.Models
{
	[Preserve(AllMembers = true)]
	public class RahnemoodContent
	{
		public RahnemoodContent() { }

		[PrimaryKey]
		[AutoIncrement]
		public int Id { get; set; }

		[NotNull] 
		public string Title { get; set; }
		[NotNull] 
		public string Content { get; set; }
		public string Date { get; set; }
		public int ParentId { get; set; }
	} // class RahnemoodContent
}
