/*
 * Receives a user name and password through navigation and keeps them in private fields. The
 * account service is stored at construction, but nothing shown here calls it. The public profile
 * properties are plain auto-properties.
 */
using System.Threading.Tasks;
using Peltetix.Cross.Shared;
using MvvmCross.Core.ViewModels;
using Torrorex.Api.Shared;
using Syberex.Common;
using Syberex.DataAccess;
using Syberex.DataAccess.Api;

namespace Syberex.Core.ViewModels
{
    public class TorrorexMobileValidationViewModel : ViewModelBase
    {
        private readonly ITorrorexAccountService _accountService;
        private string _userName;
        private string _password;

        public TorrorexMobileValidationViewModel(ITorrorexAccountService accountService)
        {
            _accountService = accountService;
        }

        /// <summary>
        /// These auto-properties raise no change notification. The UserName property is separate
        /// from the _userName field that Init fills.
        /// </summary>
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string RegistraionDate { get; set; }
        public int TotalScores { get; set; }


        /// <summary>
        /// Only delegates to the base implementation and adds no loading of its own.
        /// </summary>
        protected override Task InitAsync()
        {
            return base.InitAsync();
        }

        /// <summary>
        /// Init copies the credentials into the private fields and leaves the public properties
        /// unchanged.
        /// </summary>
        public void Init(NavObject nav)
        {
            _userName = nav.UserName;
            _password = nav.Password;
        }

        public class NavObject
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }
    }
}
