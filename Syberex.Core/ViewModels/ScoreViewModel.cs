/*
 * Runs a score draw. The add-score command checks that the account is activated and picks a random
 * score. It then waits for a messenger notification that the score animation has ended before
 * registering the score with the account service and reporting the outcome in a dialog. A private
 * running flag and the inherited IsBusy both gate the command, and SetIsRunning is what
 * re-evaluates it. The display texts are fixed and filled once in the constructor.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Syberex.Common;
using Torrorex.Shared.Helpers;
using Syberex.DataAccess.Api;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Torrorex.Shared.Api.Helpers;
using Syberex.Core.Torrorex;

namespace Syberex.Core.ViewModels
{
    public class ScoreViewModel : ViewModelBase, Peltetix.Cross.Core.Contracts.IPeltetixCloseable
    {
        #region Fields
        private readonly IMvxMessenger _messenger;
        private readonly ITorrorexAccountService _accountService;
        private readonly IPeltetixDialogService _dialogService;
        private MvxCommand _addScoreCommand;
        private int _score;
        private System.Random _random = new Random();
        /// <summary>
        /// Set when a draw starts and used by OnAnimEnded to unsubscribe, so each draw handles a
        /// single animation message.
        /// </summary>
        private MvxSubscriptionToken _animToken;
        /// <summary>
        /// Eligibility reported by the service; it is set after the first navigation and cleared
        /// after a successful registration. It does not gate AddScoreCommand in this class.
        /// </summary>
        private bool _canAddScore;
        /// <summary>
        /// True from the start of a draw until it is rejected, fails or completes, and it blocks
        /// the command for that whole time.
        /// </summary>
        private bool _isRunning;
        private string _header;
        private string _comment;
        private string _hasanehTitle;
        private string _hasanehComment;
        private string _hasanehDetails;
        private string _mainTitle;
        #endregion
        #region ctor

        public ScoreViewModel(IMvxMessenger messenger, ITorrorexAccountService accountService, IPeltetixDialogService dialogService)
        {
            _messenger = messenger;
            _accountService = accountService;
            _dialogService = dialogService;
            // Runs after the services are stored; InitComments reads AppValues, which resolves
            // from the Mvx container.
            InitComments();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Resolved from the container on every read rather than cached.
        /// </summary>
        public IAppSpecificValues AppValues => Mvx.Resolve<IAppSpecificValues>();
        /// <summary>
        /// Enables the base class's connectivity snackbars while this screen is shown.
        /// </summary>
        protected override bool NeedsInternetConnection => true;
        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(() => Header);
            }

        }
        public string MainTitle
        {
            get { return _mainTitle; }
            set
            {
                _mainTitle = value;
                RaisePropertyChanged(() => MainTitle);
            }

        }
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                RaisePropertyChanged(() => Comment);
            }

        }

        public string HasanehTitle
        {
            get { return _hasanehTitle; }
            set
            {
                _hasanehTitle = value;
                RaisePropertyChanged(() => HasanehTitle);
            }

        }
        public string HasanehComment
        {
            get { return _hasanehComment; }
            set
            {
                _hasanehComment = value;
                RaisePropertyChanged(() => HasanehComment);
            }

        }
        public string HasanehDetails
        {
            get { return _hasanehDetails; }
            set
            {
                _hasanehDetails = value;
                RaisePropertyChanged(() => HasanehDetails);
            }

        }
        public MvxCommand AddScoreCommand
        {
            get
            {
                // Created lazily on the first read and then reused, so RaiseCanExecuteChanged
                // reaches the same instance the view bound to.
                return _addScoreCommand ?? (_addScoreCommand = new MvxCommand(AddScoreExecute, CanAddScoreExecute));
            }
        }
        private bool CanAddScoreExecute()
        {
            // Re-checked only when CanExecuteChanged is raised, which in this class happens in
            // SetIsRunning; a change of IsBusy alone does not raise it here.
            return !IsBusy && !_isRunning;
        }
        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                RaisePropertyChanged(() => Score);
            }
        }
        private async void AddScoreExecute()
        {
            // Disables the command before awaiting, so a second tap cannot start a parallel draw.
            SetIsRunning(true);
            var isActivated = await _accountService.IsActivated();
            if (!isActivated)
            {
                // Releases the lock before leaving; otherwise the command would stay disabled.
                SetIsRunning(false);
                ShowViewModel<ActivationViewModel>();
                return;
            }
            // Random.Next excludes its upper bound, so the score ranges from 1 to 100 inclusive;
            // Next(1, 101) never returns 101.
            Score = _random.Next(1, 101);
            // Registration waits for this message, and the stored token lets OnAnimEnded
            // unsubscribe after the first one.
            _animToken = _messenger.Subscribe<TorrorexScoreAnimEndedMessage>(OnAnimEnded);
        }
        public bool CanAddScore
        {
            get { return _canAddScore; }
            private set
            {
                _canAddScore = value;
                RaisePropertyChanged(() => CanAddScore);
            }
        }

        #endregion
        #region Methods
        private async Task<int> RegisterScoreAsync(int score)
        {
            // Returns the service result unchanged; OnAnimEnded treats -1 as a failure and any
            // other value as the new total.
            return await _accountService.RegisterScoreAsync(score);
        }
        private void OnConnectionError()
        {
            IsBusy = false;
        }
        /// <summary>
        /// Waits one second, then asks the service whether a score may be added and publishes the
        /// answer through CanAddScore.
        /// </summary>
        public async void OnFirstNavigationTo()
        {
            await Task.Delay(1000);
            CanAddScore = await _accountService.CanAddScoreAsync();
        }

        private void SetIsRunning(bool value)
        {
            _isRunning = value;
            AddScoreCommand.RaiseCanExecuteChanged();
        }
        private void InitComments()
        {
            // Inserts the app name from AppValues into the title.
            MainTitle = $"چگونگي امتيازدهي نرم\u200Cافزار {AppValues.AppName} و استفاده از آن در سايت نمونه :";
            Comment = "همراه گرامي، در این بخش شما می توانید روزانه به صورت تصادفی از 1 تا 100 امتياز هدیه بگیرید ( هر یک امتیاز معادل با پنج حسنه در سایت نمونه می باشد ).";
            HasanehTitle = "مزایای حسنه چیست ؟";
            // ApplyPersianYeKe is applied to this text and to the details list, but not to the
            // other strings.
            HasanehComment = "شما می توانید به واسطه فعالیت در قسمت های مختلف سایت نمونه و کسب امتیاز، میزان اعتبار حسنه خود را افزایش دهید و به کمک آن از فروشگاه نمونه با تخفیف ویژه خرید نمایید و علاوه بر آن به شماره های تلفن همراه دوستان خود پیامک رایگان ارسال نمایید .\r\nبرای کسب امتیاز و بالا بردن میزان حسنه راه های متفاوتی وجود دارد از جمله :\r\n".ApplyPersianYeKe();
            HasanehDetails =GetFormattedHasahehDetails();
        }

        private string GetFormattedHasahehDetails()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("شرکت در مسابقات : 5 امتیاز");
            builder.AppendLine("برنده شدن در مسابقات : 200 امتیاز");
            builder.AppendLine("شرکت در نظر سنجی ها : 3 امتیاز");
            builder.AppendLine("ارسال نظر : 5 امتیاز");
            builder.AppendLine("پست زدن در انجمن : 5 امتیاز");
            builder.AppendLine("پست زدن در وبلاگ : 6 امتیاز");

            // Interpolating the builder yields its text, and Trim drops the line break left by the
            // last AppendLine.
            return $"{builder}".Trim().ApplyPersianYeKe();
        }

        /// <summary>
        /// Completes a draw after the animation message: it sets IsBusy, unsubscribes, checks
        /// connectivity, registers Score and shows the result.
        /// </summary>
        private async void OnAnimEnded(TorrorexScoreAnimEndedMessage  m)
        {
            IsBusy = true;
            // Unsubscribing first means a repeated message cannot register the same draw twice.
            _messenger.Unsubscribe<TorrorexScoreAnimEndedMessage>(_animToken);
            if (!ConnectionHelper.IsConnected())
            {
                IsBusy = false;
                await _dialogService.ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از وجود اتصال اینترنت اطمینان حاصل نمائید.", "تایید");
                // A failed draw resets Score to 0 and unlocks the command, which allows a retry.
                Score = 0;
                SetIsRunning(false);
                return;
            }
            var result = await RegisterScoreAsync(Score);
            IsBusy = false;
            // For example, drawing 37 while the service returns 412 shows both numbers; the
            // command is unlocked, but CanAddScore becomes false.
            if (result != -1)
            {
                await _dialogService.ShowMessageDialog("شما امتیاز گرفتید ...", $"شما {Score.ToString()} امتیاز هدیه دریافت نمو ده اید، مجموع امتیازات اهدایی شما در سایت نمونه {result.ToString()} می باشد.", "تایید");
                CanAddScore = false;
                SetIsRunning(false);

            }
            else
            {
                await _dialogService.ShowMessageDialog("خطا در فرایند ثبت امتیاز ", "لطفا مجددا سعی نمائید.", "تایید");
                Score = 0;
                SetIsRunning(false);
            }
        }
        #endregion
    }
}
