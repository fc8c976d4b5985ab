/*
 * Category data with an id, a title and a parent id, all members preserved from linking.
 */
using Android.Runtime;

namespace Syberex.DataAccess.Models
{
	[Preserve(AllMembers = true)]
	public class Category
	{
		public Category() { }

		public int Id { get; set; }
		public string title { get; set; }
		public int ParentId { get; set; }

	}
}
