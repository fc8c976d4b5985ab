/*
 * Describes one download stored in SQLite under Id, whose Status, Progress and ErrorMessage raise
 * MvvmCross change notices for bound views. Status and Progress notify only when the value really
 * changes. ErrorMessage notifies on every assignment, and ClearErrorMessage works by assigning an
 * empty string.
 */
using System;
using Android.Runtime;
using MvvmCross.Core.ViewModels;
using SQLite;

namespace Syberex.DataAccess.Models
{ 
	[Preserve(AllMembers = true)]
	public class Download : MvxNotifyPropertyChanged
	{
		public Download() { }

		[PrimaryKey]
		public int Id { get; set; }
		public long ReferenceId { get; set; }
		/// <summary>
		/// The photo name is just MadahId as text; for example, 12 gives "12".
		/// </summary>
		public string PhotoName { get { return string.Format("{0}", MadahId); } }
		[NotNull]
		public string Title { get; set; }
		public string Description { get; set; }
		public DateTime Date { get; set; }
		public int MadahId { get; set; }
		public string Url { get; set; }
		/// <summary>
		/// Built from MadahiId rather than MadahId and not stored in the table; for example, 5
		/// gives "selneto_5.Mp3".
		/// </summary>
		[Ignore]	
		public string LocalFileName { get { return string.Format("selneto_{0}.Mp3", MadahiId); } }
 
		private DownloadStatus _status;
		public DownloadStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				if (value == _status)
				{
					return;
				}
				_status = value;
				RaisePropertyChanged(() => Status);
			}
		}

		private int _progress;
		public int Progress
		{
			get
			{
				return _progress;
			}
			set
			{
				if (value == _progress)
				{
					return;
				}
				_progress = value;
				RaisePropertyChanged(() => Progress);
			}
		}
		public int MadahiId { get; set; }
		public string MadahName { get; set; }
		public string Duration { get; set; }
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				_errorMessage = value;
				RaisePropertyChanged(() => ErrorMessage);
			}
		}
		private string _errorMessage;

		public void ClearErrorMessage()
		{
			ErrorMessage = string.Empty;
		} // Method ClearErrorMessage
	} // class Download
}
