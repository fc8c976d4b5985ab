/*
 * Placeholder items that stand in for real content in lists: no-connection entries carry a reload
 * command that runs an action given by the caller, and progress entries have no behaviour. The
 * content-list variants derive from ContentWrapper<MediaContent> with null content, and the
 * subject-list variants derive from Subject.
 */
namespace Syberex.Core.PModels
{
	using System;
	using MvvmCross.Core.ViewModels;
	using Syberex.DataAccess.Models;
	using global::Torrorex.Cross.Core.PModels;
	using global::Torrorex.DataAccess.Models;
	using Subject = Syberex.DataAccess.Models.Subject;

	public class TempNoConnectionModel : MediaContent
	{
		public TempNoConnectionModel()
		{
		}
	}

	public class NoConnectionModel : ContentWrapper<MediaContent>
	{
		private IMvxCommand _reloadCommand;
		private readonly Action _execute;
		/// <summary>
		/// The base wrapper is given null content; this item holds only the reload action.
		/// </summary>
		public NoConnectionModel(Action execute) : base(null)
		{
			_execute = execute;
		}

		/// <summary>
		/// The command is built on first access and reused after that, and CanExecute always
		/// returns true, so reload is never disabled.
		/// </summary>
		public IMvxCommand ReloadCommand => _reloadCommand ?? (_reloadCommand = new MvxCommand(Reloadexecute, CanReloadExecute));

		private bool CanReloadExecute()
		{
			return true;
		}

		private void Reloadexecute()
		{
			// A null action passed to the constructor throws NullReferenceException here, when the
			// command runs.
			_execute.Invoke();
		}
	}
	public class TempProgressModel : MediaContent
	{
		public TempProgressModel()
		{
		}
	}

	public class ProgressModel : ContentWrapper<MediaContent>
	{
		public ProgressModel() : base(null)
		{
		}
	}


	/// <summary>
	/// Same reload behaviour as NoConnectionModel, for lists of Subject items.
	/// </summary>
	public class SubjectNoConnectionError : Subject
	{
		private IMvxCommand _reloadCommand;
		private readonly Action _execute;

		public SubjectNoConnectionError(Action execute)
		{
			_execute = execute;
		}

		public IMvxCommand ReloadCommand => _reloadCommand ?? (_reloadCommand = new MvxCommand(Reloadexecute, CanReloadExecute));

		private bool CanReloadExecute()
		{
			return true;
		}

		private void Reloadexecute()
		{
			_execute.Invoke();
		}
	}

	/// <summary>
	/// Empty subclass: only its type sets it apart from a real Subject.
	/// </summary>
	public class SubjectProgressModel : Subject
	{
	}
}
