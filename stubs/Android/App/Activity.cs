// Stand-in for Android.App's activity, service, dialogs and notifications, run by ActivityThread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        private IMenu _optionsMenu;

        public Activity()
        {
            Window = new Window(this);
        }

        public Intent Intent { get; set; }
        public Window Window { get; }
        public string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsResumed { get; private set; }
        public Application Application => Application.Context as Application;
        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        /// <summary>The options menu as the activity and its fragments last built it.</summary>
        public IMenu OptionsMenu => _optionsMenu;

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformPostCreate(Bundle bundle) => OnPostCreate(bundle);
        internal void PerformResume()
        {
            OnResume();
            IsResumed = true;
            InvalidateOptionsMenu();
        }
        internal void PerformPause()
        {
            IsResumed = false;
            OnPause();
        }
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        /// <summary>Builds the options menu again, asking the activity and then what it hosts.</summary>
        public void InvalidateOptionsMenu()
        {
            var menu = new Menu(this);
            if (OnCreateOptionsMenu(menu))
                _optionsMenu = menu;
            ActivityThread.NotifyScreenChanged();
        }

        /// <summary>A tap on an options menu item: the activity first, then what it hosts.</summary>
        public bool PerformOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item) || DispatchOptionsItemSelected(item);

        protected virtual bool DispatchOptionsItemSelected(IMenuItem item) => false;

        public virtual void SetContentView(int layoutResId) => Window.SetContentView(LayoutInflater.Inflate(layoutResId, null));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public virtual void Finish() => ActivityThread.Finish(this);

        /// <summary>
        /// Transition animations are ignored in this stub, unlike Android, which plays them on the
        /// next activity switch.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }
    }

    public abstract class Service : ContextWrapper
    {
        protected Service()
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract Android.OS.IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }

        public void StopSelf() => ActivityThread.StopService(this);

        /// <summary>
        /// This only posts the notification, so the service is not made a foreground service as it
        /// is on Android.
        /// </summary>
        public void StartForeground(int id, Notification notification) =>
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);

        /// <summary>
        /// The argument is ignored, so the notification stays posted, unlike Android, which removes
        /// it when removeNotification is true.
        /// </summary>
        public void StopForeground(bool removeNotification)
        {
        }
    }

    /// <summary>A window over the activity that shows a content view until it is dismissed.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public View ContentView { get; private set; }
        public string Title { get; set; }
        public bool Cancelable { get; set; } = true;
        public bool IsShowing => ActivityThread.Dialogs.Contains(this);

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetContentView(View view) => ContentView = view;
        public void SetCancelable(bool cancelable) => Cancelable = cancelable;

        public void Show()
        {
            if (!IsShowing)
                ActivityThread.Dialogs.Add(this);
            ActivityThread.NotifyScreenChanged();
        }

        public void Dismiss()
        {
            if (!ActivityThread.Dialogs.Remove(this))
                return;
            DismissEvent?.Invoke(this, EventArgs.Empty);
            ActivityThread.NotifyScreenChanged();
        }

        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        private AlertDialog(Context context) : base(context)
        {
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetView(View view)
            {
                _dialog.SetContentView(view);
                return this;
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            /// <summary>
            /// Each call returns the same dialog instance, unlike Android's builder, which creates
            /// a new dialog on every call.
            /// </summary>
            public AlertDialog Create() => _dialog;
        }
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public List<Tuple<string, PendingIntent>> Actions { get; } = new List<Tuple<string, PendingIntent>>();
        public bool Ongoing { get; set; }
        public int Id { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (ActivityThread.Notifications)
            {
                ActivityThread.Notifications.RemoveAll(n => n.Id == id);
                ActivityThread.Notifications.Add(notification);
            }
        }

        public void Cancel(int id)
        {
            lock (ActivityThread.Notifications) ActivityThread.Notifications.RemoveAll(n => n.Id == id);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000
    }

    /// <summary>An intent to be sent later, as an activity start or a service start.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        private readonly bool _activity;

        private PendingIntent(Intent intent, bool activity)
        {
            Intent = intent;
            _activity = activity;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored, so no earlier pending intent is matched, updated
        /// or cancelled as on Android.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, true);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, false);

        public void Send()
        {
            if (_activity)
                Application.Context.StartActivity(Intent);
            else if (Intent.Action != null)
                Application.Context.StartService(Intent);
        }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }

        public static class Attribute
        {
            public const int ColorControlNormal = 16843817;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string SendSms = "android.permission.SEND_SMS";
        }
    }
}
