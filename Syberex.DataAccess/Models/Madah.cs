/*
 * Describes a madah row in SQLite whose locked state changes how it is shown. Locked and
 * NewContentsCount are not stored in the table. Changing Locked raises change notices for
 * ExtractedColor and ImageName, whose getters depend on it, but raises none for Locked itself.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Torrorex.DataAccess.Models;
using SQLite;
using Syberex.DataAccess.Annotations;

namespace Syberex.DataAccess.Models
{
	[Preserve(AllMembers = true)]
	public class Madah : IParent, INotifyPropertyChanged
	{
		public Madah() { }

		[PrimaryKey]
		public int Id { get; set; }

		[NotNull] 
		public string Name { get; set; }
		public int Priority { get; set; }
		public string ImageName
		{
			get
			{
				// For example, Id 9 gives "9" when unlocked and "9#locked" when locked.
				return Locked ? string.Format("{0}#locked", Id) : string.Format("{0}", Id);
			}
		}

		private string _extractedColor;
		public string ExtractedColor
		{
			// A locked madah always reports the gray 727272, while the stored color is kept and
			// comes back on unlock.
			get { return Locked ? "727272" : _extractedColor; }
			set { _extractedColor = value; }
		}

		private bool _locked;

		[Ignore]
		public bool Locked
		{
			get { return _locked; }
			set
			{
				if (value == _locked)
					return;

				_locked = value;
				OnPropertyChanged("ExtractedColor");
				OnPropertyChanged("ImageName");
			}
		}

		private DateTime? _lastVisitDateTime;
		public DateTime? LastVisitDateTime 
		{
			get
			{
				return _lastVisitDateTime;
			}
			set
			{
				_lastVisitDateTime = value;
			}
		}

		private int? _newContentsCount;

		[Ignore]
		public int? NewContentsCount 
		{
			get
			{
				return _newContentsCount;
			}
			set
			{
				_newContentsCount = value;
				OnPropertyChanged("NewContentsCount");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			// The handler is copied first so that a subscriber leaving between the null check and
			// the call can't cause a call on null.
			var eh = PropertyChanged;
			if (eh != null)
			{
				eh(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
