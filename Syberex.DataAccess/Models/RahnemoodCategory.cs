/*
 * Category row in SQLite keyed by Id with a required title, all members preserved from linking.
 */
using SQLite;
using Android.Runtime;

namespace Syberex.DataAccess.Models
{
	[Preserve(AllMembers = true)]
	public class RahnemoodCategory
	{
		public RahnemoodCategory() { }


		[PrimaryKey]
		public int Id { get; set; }

		[NotNull] 
		public string Title { get; set; }
	}
}
