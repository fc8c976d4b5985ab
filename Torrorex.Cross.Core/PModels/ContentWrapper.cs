/*
 * Wraps an IContent item with a nullable favourite flag that raises PropertyChanged and a command
 * that toggles it. InitAsync stores the lookup and toggle delegates, passes the item's Id to the
 * lookup and copies the answer into IsFavorite. While that lookup or a toggle call is pending, the
 * command cannot execute. A toggle stores the bool the toggle delegate returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Torrorex.DataAccess.Models;

namespace Torrorex.Cross.Core.PModels
{
	public class ContentWrapper<TContent> : INotifyPropertyChanged where TContent : IContent
	{
		#region Fields

		private TaskCompletionSource<object> _initTcs;
		private Func<int, Task<bool>> _isFavFunc;
		private bool? _isFavorite;
		private bool _isInitializing;
		private bool _favIsBusy;
		private Func<int, Task<bool>> _toggleFavFunc;
		private MvxCommand _toggleFavoriteStateCommand;

		private readonly object _sync = new object();

		#endregion

		#region Constructors

		public ContentWrapper(TContent content)
		{
			this.Content = content;
		}

		#endregion

		#region Properties

		public TContent Content { get; private set; }

		public bool? IsFavorite
		{
			get { return this._isFavorite; }
			set
			{
				lock (this._sync)
				{
					// Equal values, two nulls included, return early, so PropertyChanged fires
					// only on a real change, and its handlers run inside the lock.
					if (value == this._isFavorite)
					{
						return;
					}
					this._isFavorite = value;
					this.RaisePropertyChanged("IsFavorite");
				}
			}
		}

		#endregion

		#region IsFavorite Functionality

		public MvxCommand ToggleFavoriteStateCommand
		{
			get
			{
				// Created on first access and then reused, so RaiseCanExecuteChanged reaches the
				// instance every caller received.
				return this._toggleFavoriteStateCommand
				       ?? (this._toggleFavoriteStateCommand = new MvxCommand(this.ToggleFavoriteStateExecute, this.CanToggleFavoriteStateExecute));
			}
		}

		private bool CanToggleFavoriteStateExecute()
		{
			// CanExecuteChanged is raised whenever one of these flags clears.
			return !this._isInitializing && !this._favIsBusy;
		}

		private async void ToggleFavoriteStateExecute()
		{
			// A toggle that fails leaves the state as it was, and the flag is cleared either way.
			this._favIsBusy = true;
			try
			{
				this.IsFavorite = await this._toggleFavFunc(this.Content.Id);
			}
			catch (Exception)
			{
			}
			this._favIsBusy = false;
			this.ToggleFavoriteStateCommand.RaiseCanExecuteChanged();
		}

		public Task InitAsync(Func<int, Task<bool>> isFavFunc, Func<int, Task<bool>> toggleFavFunc)
		{
			lock (this._sync)
			{
				// Only the first call sets up; later calls get the same task and their delegates
				// are ignored.
				if (this._initTcs != null)
				{
					return this._initTcs.Task;
				}
				this._initTcs = new TaskCompletionSource<object>();
				this._isInitializing = true;
				this._toggleFavFunc = toggleFavFunc;
				this._isFavFunc = isFavFunc;
			}
			// A fault in the favourite lookup faults the returned task, and a canceled lookup
			// cancels it.
			isFavFunc(this.Content.Id).ContinueWith(
					x =>
					{
						// The continuation runs however the lookup ends, so the command is
						// re-enabled after a fault or cancellation too.
						this._isInitializing = false;
						this.ToggleFavoriteStateCommand.RaiseCanExecuteChanged();
						if (x.IsFaulted)
						{
							this._initTcs.SetException(x.Exception);
							return;
						}
						if (x.IsCanceled)
						{
							this._initTcs.TrySetCanceled();
							return;
						}
						this.IsFavorite = x.Result;
						this._initTcs.TrySetResult(null);
					});
			return this._initTcs.Task;
		}

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(String propertyName)
		{
			// Copying the delegate first keeps a handler removed after the null check from causing
			// a null call.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler == null)
			{
				return;
			}
			handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
