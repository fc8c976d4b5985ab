/*
 * Binds an ICommand to an ImageButton's long click: SetValueImpl stores the command, and the
 * long-click handler runs it when it can execute. The handler is attached in SubscribeToEvents and
 * removed on dispose, and a later value simply replaces the stored command.
 */
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;
using System;
using System.Windows.Input;
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Syberex.Droid.Bindings
{
    public class LongPressTBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        public LongPressTBinding(object target) : base(target)
        {
        }

        private ImageButton Button => Target as ImageButton;

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            if (Target == null)
            {
                Mvx.TaggedWarning("Brimelor", "skipped binding ( target was null)");
                return;
            }
            // A value that is not an ICommand stores null, which makes long clicks do nothing.
            _command = value as ICommand;
        }

        public override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            Button.LongClick += Button_LongClick;
        }

        private void Button_LongClick(object sender, View.LongClickEventArgs e)
        {
            // The command is always checked and run with a null parameter.
            if (_command != null && _command.CanExecute(null))
            {
                _command.Execute(null);
            }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.OneWay; }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Button != null)
            {
                Button.LongClick -= Button_LongClick;
            }
        }
    }
}
