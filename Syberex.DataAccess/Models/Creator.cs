/*
 * Creator data with an id, a title and a name, all members preserved from linking.
 */
using Android.Runtime;

namespace Syberex.DataAccess.Models
{
	[Preserve(AllMembers = true)]
	public class Creator
	{
		public Creator() { }

		public int Id { get; set; }
		public string Title { get; set; }
		public string Name { get; set; }
	}

}
