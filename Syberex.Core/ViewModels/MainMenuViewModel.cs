/*
 * Builds the side-menu entries and turns a tapped entry into either navigation or a platform
 * action. The constructor fills MenuItems with a fixed list of MenuItem rows, in which header rows
 * act as separators. It then inserts extra rows by index, depending on AppGlobals.AppId and the
 * purchase state. SelectItemCommand rejects header rows; for any other row it raises ItemSelected,
 * waits the delay set through SetClosingAnimTimee, and then shows the row's ViewModelToShow or
 * dispatches on its Id. When the license becomes purchased, OnLicenseUpdated removes the upgrade
 * row that the constructor may have inserted.
 */
using Peltetix.Cross.Core.Tasks.Contracts;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syberex.Common;
using Syberex.Core.Services;

namespace Syberex.Core.ViewModels
{
    /// <summary>
    /// One menu row. A row with IsHeader true is a separator that cannot be selected, and only rows
    /// whose ViewModelToShow is null are routed by Id.
    /// </summary>
    public class MenuItem
    {
        public MenuItem()
        {
        }
        /// <summary>
        /// Id is a byte, so every value assigned must lie in 0 to 255. It is read only by the
        /// dispatch switch when ViewModelToShow is null, and by the Id 75 lookup in
        /// OnLicenseUpdated.
        /// </summary>
        public byte Id { get; set; }
        public string Title { get; set; }
        public string IconName { get; set; }
        public bool IsHeader { get; set; }
        /// <summary>
        /// When this is set, selecting the row shows this view model type and the row's Id is not
        /// consulted.
        /// </summary>
        public Type ViewModelToShow { get; set; }
    }
    public class MainMenuViewModel : ViewModelBase
    {
        private ObservableCollection<MenuItem> _menuItems;
        private MvxCommand<MenuItem> _selectItemCommand;
        /// <summary>
        /// This is the delay in milliseconds between raising ItemSelected and acting on the
        /// selection. It stays 0, meaning no wait, until SetClosingAnimTimee is called.
        /// </summary>
        private int _animTime;

        public MainMenuViewModel()
        {
            // The base list holds 15 rows at indices 0 to 14. The inserts below depend on these
            // positions, so adding or reordering rows here shifts where those extra rows land.
            MenuItems = new ObservableCollection<MenuItem>()
            {
                new MenuItem
                {
                    Id=210,
                    Title="تاریخچه مشاهدات",
                    IconName="ic_history",
                    IsHeader=false,
                    ViewModelToShow=typeof(ViewingHistoryViewModel)
                },
                 new MenuItem
                {
                    Id=200,
                    Title=string.Empty,
                    IconName=null,
                    IsHeader=true
                },
                  new MenuItem
                {
                    Id=210,
                    Title="کسب امتیاز",
                    IconName="ic_stars",
                    IsHeader=false,
                     ViewModelToShow=typeof(ScoreViewModel)

                  },
                   new MenuItem
                {
                    Id=2,
                    Title="مدیریت دانلود",
                    IconName=null,
                    IsHeader=true
                },
                new MenuItem
                {
                    Id=3,
                    Title="لیست دانلودها",
                    IconName="ic_done_all",
                    IsHeader=false,
                    ViewModelToShow=typeof(DownloadedViewModel)
                },
                  new MenuItem
                {
                    Id=4,
                    Title="صف دانلود",
                    IconName="ic_schedule",
                    IsHeader=false,
                    ViewModelToShow=typeof(DownloadsQueueViewModel)

                  },
                   new MenuItem
                  {
                    Id=5,
                    Title="نمایش مسیر دانلودها",
                    IconName="ic_get_app",
                    IsHeader=false

                  },
                new MenuItem
                {
                    Id=11,
                    Title=string.Empty,
                    IconName=null,
                    IsHeader=true
                },

                  new MenuItem
                  {
                    Id=72,
                    Title="ثبت امتیاز در بازار",
                    IconName="ic_bazar",
                    IsHeader=false

                  },

                  new MenuItem
                  {
                    Id=78,
                    Title="معرفی به دوستان",
                    IconName="ic_telegram",
                    IsHeader=false

                  },

                  new MenuItem
                  {
                    Id=10,
                    Title="سایر محصولات",
                    IconName="ic_android",
                    IsHeader=false

                  },

                new MenuItem
                {
                    Id=2,
                    Title=string.Empty,
                    IconName=null,
                    IsHeader=true
                },

                      new MenuItem
                  {
                    Id=9,
                    Title="درباره",
                    IconName="ic_info_outline",
                    IsHeader=false,
                    ViewModelToShow=typeof(AboutViewModel)
                  },

                 new MenuItem
                  {
                    Id=22,
                    Title="ارتباط با بخش محتوا",
                    IconName="ic_telegram",
                    IsHeader=false
                  },

                  new MenuItem
                  {
                    Id=23,
                    Title="ارتباط با بخش فنی",
                    IconName="ic_telegram",
                    IsHeader=false
                  }

            };

            // For AppId 3, two rows go on top, which leaves 17 rows. The header before About is
            // then at index 13 and About is at 14, so inserting at 14 puts the manager row
            // directly after that header and pushes About to 15.
            if (AppGlobals.AppId == 3)
            {
                MenuItems.Insert(0, new MenuItem
                {
                    Id = 1,
                    Title = "رهنمودهای رهبر معظم انقلاب",
                    IconName = "ic_create",
                    IsHeader = false,
                    ViewModelToShow = typeof(RahnemoodViewModel)
                });
                MenuItems.Insert(1, new MenuItem
                {
                    Id = 6,
                    Title = string.Empty,
                    IconName = null,
                    IsHeader = true
                });
                MenuItems.Insert(14, new MenuItem
                {
                    Id = 8,
                    Title = "سخن مدیر عامل",
                    IconName = "ic_message",
                    IsHeader = false,
                    ViewModelToShow = typeof(ManagerViewModel)
                });
            }

            // This runs after the AppId block, so index 8 is counted on the already modified list.
            // For AppId 3 the upgrade row lands before the download-path row (Id 5). Otherwise it
            // lands just after the header with Id 11 and ahead of the Id 72 row.
            if (!IsAppPruchased)
            {
                MenuItems.Insert(8, new MenuItem
                {
                    Id = 75,
                    Title = "ارتقاء به نسخه کامل",
                    IconName = "ic_shopping",
                    IsHeader = false,

                });
            }

        }

        /// <summary>
        /// Both services are resolved from the Mvx container on every access rather than cached, so
        /// IAppSpecificValues must already be registered when the constructor reads AppGlobals.
        /// </summary>
        private IPeltetixDialogService _dialogService
            => Mvx.Resolve<IPeltetixDialogService>();
        private IAppSpecificValues AppGlobals
            => Mvx.Resolve<IAppSpecificValues>();
        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _menuItems; }
            set
            {
                _menuItems = value;
                RaisePropertyChanged(() => MenuItems);
            }
        }
        public MvxCommand<MenuItem> SelectItemCommand
        {
            get
            {
                // The command is created on first read and reused afterwards. CanSelectItemExecute
                // is its can-execute check, which keeps header rows from executing.
                return _selectItemCommand ??
                    (_selectItemCommand = new MvxCommand<MenuItem>(SelectItemExecute, CanSelectItemExecute));
            }
        }

        /// <summary>
        /// arg must not be null, because IsHeader is read without a check and a null row would
        /// throw here.
        /// </summary>
        private bool CanSelectItemExecute(MenuItem arg)
        {
            return !arg.IsHeader;
        }

        /// <summary>
        /// The steps run in a fixed order: ItemSelected fires first so listeners react before
        /// anything else happens, then the delay runs, and only then does navigation or the action
        /// start. Because the method is async void, the command's caller gets control back at the
        /// first await.
        /// </summary>
        private async void SelectItemExecute(MenuItem arg)
        {
            RaiseItemSelected();
            // Task.Delay(0) completes at once. A value of -1 waits indefinitely, and any other
            // negative value throws ArgumentOutOfRangeException.
            await Task.Delay(this._animTime);

            // A view model type takes precedence, so the Id switch is reached only for rows that
            // have none.
            if (arg.ViewModelToShow != null)
            {
                ShowViewModel(arg.ViewModelToShow);
            }
            else
            {
                switch (arg.Id)
                {
                    case 22:
                        // When ShowChannel returns false, a single-button error dialog is shown
                        // saying that Telegram is not installed. Case 23 does the same with a
                        // different channel.
                        if (!Mvx.Resolve<IPeltetixTelegramTasks>().ShowChannel("example_content_channel"))
                            await _dialogService.ShowMessageDialog("خطا", "برنامه تلگرام بر روی دستگاه شما نصب نمی باشد.", "تایید", PeltetixDialogStyles.DeclineOnly);
                        break;
                    case 23:
                        if (!Mvx.Resolve<IPeltetixTelegramTasks>().ShowChannel("example_developer_channel"))
                            await _dialogService.ShowMessageDialog("خطا", "برنامه تلگرام بر روی دستگاه شما نصب نمی باشد.", "تایید", PeltetixDialogStyles.DeclineOnly);
                        break;
                    case 72:
                        // The rating row and the other-products row do not navigate. They pass a
                        // ShowDroidBazarRateHint to ChangePresentation, and its Action tells the
                        // receiving presenter which of the two to perform.
                        this.ChangePresentation(new ShowDroidBazarRateHint { Action=ShowDroidBazarRateHint.Actions.RateUs});
                        break;
                    case 10:
                        this.ChangePresentation(new ShowDroidBazarRateHint { Action = ShowDroidBazarRateHint.Actions.Products });
                        break;
                    case 78:
                        // Shares the app page URL from IAppSpecificValues through Telegram, and
                        // shows the same error dialog when SendMessage returns false.
                        if (!Mvx.Resolve<IPeltetixTelegramTasks>().SendMessage(Mvx.Resolve<IAppSpecificValues>().BazaarAppPageUrl))
                            await _dialogService.ShowMessageDialog("خطا", "برنامه تلگرام بر روی دستگاه شما نصب نمی باشد.", "تایید", PeltetixDialogStyles.DeclineOnly);
                        break;
                    case 75:
                        this.ShowViewModel<BillingViewModel>();
                        break;
                    case 5:
                        // Shows the audio downloads folder path from FileHelper in a message
                        // dialog, with no navigation.
                        await _dialogService.ShowMessageDialog("مسیر فایل های دانلود شده", FileHelper.GetAudioDownloadsPath());
                        break;
                    // An Id with no case does nothing. This includes header rows if the command is
                    // executed without first checking CanExecute.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the delay in milliseconds used between ItemSelected and the selection's action.
        /// It only affects selections made after it is called.
        /// </summary>
        public void SetClosingAnimTimee(int value)
        {
            _animTime = value;
        }

        public event EventHandler ItemSelected;
        private void RaiseItemSelected()
        {
            // Copying the delegate to a local first means that a handler unsubscribing between the
            // null check and the call cannot cause a NullReferenceException.
            var handler = ItemSelected;
            handler?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Once the app counts as purchased, the row with Id 75 is removed. FirstOrDefault with the
        /// null check makes this a no-op when that row was never inserted or was already removed,
        /// and only the first matching row is removed.
        /// </summary>
        protected override void OnLicenseUpdated()
        {
            base.OnLicenseUpdated();
            if (IsAppPruchased)
            {
                var menu = MenuItems.FirstOrDefault(x => x.Id == 75);
                if (menu != null)
                {
                    MenuItems.Remove(menu);
                }
            }
        }
    }

    /// <summary>
    /// A presentation hint that carries which of two actions to perform. It has no logic of its own
    /// and is interpreted by whichever presenter receives it through ChangePresentation.
    /// </summary>
    public class ShowDroidBazarRateHint : MvxPresentationHint
    {
        public enum Actions
        {
            RateUs,
            Products
        }
        public Actions Action { get; set; }
    }
}
