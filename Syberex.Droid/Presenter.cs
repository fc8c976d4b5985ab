/*
 * A fragments presenter that starts activities from the current top activity and handles two
 * custom presentation hints. ChangePresentation passes every hint to the base presenter first. It
 * then opens the URL from ShowWebPagePresentationHint with a view intent. For
 * ShowDroidBazarRateHint, it sends an intent limited to the store app's package, opening either
 * the rating page or a product collection. When that intent cannot be started, the exception is
 * caught and a message dialog with an OK button is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Net;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Exceptions;
using Syberex.Core.ViewModels;

namespace Syberex.Droid
{
    public class Presenter : MvxFragmentsPresenter
    {

        public Presenter(IEnumerable<Assembly> AndroidViewAssemblies) : base(AndroidViewAssemblies)
        {
        }

        /// <summary>
        /// Intents go through the presenter's current Activity; when there is none, the intent is
        /// dropped with a logged warning instead of failing.
        /// </summary>
        protected override void Show(Intent intent)
        {
            Activity activity = Activity;
            if (activity == null)
            {
                MvxTrace.Warning("Cannot Resolve current top activity");
                return;
            }

            activity.StartActivity(intent);
        }


        public override void ChangePresentation(MvxPresentationHint hint)
        {
            // The base presenter sees every hint first, including the two handled below.
            base.ChangePresentation(hint);

            //handle show web page request
            if (hint as ShowWebPagePresentationHint != null)
            {
                var uri = Android.Net.Uri.Parse((hint as ShowWebPagePresentationHint).Url);
                var intent = new Intent(Intent.ActionView, uri);

                // The page opens from the current top activity; with none in the foreground it
                // does not open.
                var currentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                currentTopActivity?.StartActivity(intent);
                return;
            }

            //handle show bazaar actions (app rating / publisher apps)
            if (hint as ShowDroidBazarRateHint != null)
            {
                var bazaarHint = hint as ShowDroidBazarRateHint;
                switch (bazaarHint.Action)
                {
                    case ShowDroidBazarRateHint.Actions.RateUs://show app rating in app store
                        try
                        {
                            Intent intent = new Intent(Intent.ActionEdit);
                            // The package name from the application context selects this app's
                            // page in the store.
                            intent.SetData(Android.Net.Uri.Parse("bazaar://details?id=" + Application.Context.PackageName));
                            // Setting the package sends the intent only to that app; when it is
                            // absent, StartActivity throws ActivityNotFoundException. Any
                            // exception here, including one from a null top activity, ends in the
                            // same dialog.
                            intent.SetPackage("com.farsitel.bazaar");

                            var currentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                            currentTopActivity.StartActivity(intent);
                        }
                        catch (System.Exception e)
                        {
                            var dialogService = Mvx.Resolve<Peltetix.Plugins.Dialogs.Core.Contracts.IPeltetixDialogService>();
                            // Title, message and button text are fixed strings, shown with the OK
                            // dialog style.
                            dialogService.ShowMessageDialog("خطا در ثبت امتیاز",
               "احتمالا برنامه بازار بر روی دستگاه شما نصب نمی باشد.",
               "تایید",
               Peltetix.Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.OK
                    );
                        }

                        break;

                    case ShowDroidBazarRateHint.Actions.Products:
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView);
                            // Uses the same store-app restriction as the rating case, here opening
                            // a collection address with a view action.
                            intent.SetData(Android.Net.Uri.Parse("bazaar://collection?slug=by_author&aid=selneto_net"));
                            intent.SetPackage("com.farsitel.bazaar");

                            var currentTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                            currentTopActivity.StartActivity(intent);
                        }
                        catch (System.Exception e)
                        {
                            var dialogService = Mvx.Resolve<Peltetix.Plugins.Dialogs.Core.Contracts.IPeltetixDialogService>();
                            dialogService.ShowMessageDialog("خطا در نمایش محصولات",
                                "احتمالا برنامه بازار بر روی دستگاه شما نصب نمی باشد.",
                                "تایید",
                                Peltetix.Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.OK
                                );
                        }


                        break;
                }

                // Returns after either action; a hint with any other action value passes through
                // the switch with nothing done.
                return;
            }
        }


    }
}
