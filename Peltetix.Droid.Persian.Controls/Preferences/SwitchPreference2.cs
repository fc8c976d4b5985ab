/*
 * An Android preference row with a Switch, whose checked state is held in a field and whose user
 * changes go through an ICommand rather than being applied directly. The switch is enabled only
 * while the command's CanExecute allows it, and a CanExecuteChanged handler keeps that in step.
 * InitializeViews must run before SetCheckedCommand or Checked is set, because both setters use
 * _switchView and would throw a NullReferenceException while it is null. Clicks on the row ask the
 * command to toggle the value.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Peltetix.Droid.Persian.Controls.Preferences
{
    [Register("peltetix.droid.persian.controls.preferences.SwitchPreference2")]
    public class SwitchPreference2 : LinearPreferenceBase
    {
        #region Constructor
        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java instance in a managed
        /// object.
        /// </summary>
        public SwitchPreference2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public SwitchPreference2(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public SwitchPreference2(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SwitchPreference2(Context context)
            : base(context)
        {
        }
        #endregion

        #region Fields

        /// <summary>
        /// The last value that was set or executed; the switch handler compares each event with it
        /// to tell its own echoes from user toggles.
        /// </summary>
        private bool _checked;
        private Switch _switchView;
        private ICommand _setCheckedCommand;


        public ICommand SetCheckedCommand
        {
            get
            {
                return _setCheckedCommand;
            }
            set
            {
                // Unsubscribing first stops a replaced command from still changing this switch's
                // enabled state.
                if (_setCheckedCommand != null)
                    _setCheckedCommand.CanExecuteChanged -= _setCheckedCommand_CanExecuteChanged;

                _setCheckedCommand = value;
                if (_setCheckedCommand == null)
                    return;

                // The switch is enabled when the command allows executing with the current value;
                // a null command leaves the enabled state unchanged.
                _switchView.Enabled = _setCheckedCommand.CanExecute(_checked);
                _setCheckedCommand.CanExecuteChanged += _setCheckedCommand_CanExecuteChanged;
            }
        }

        void _setCheckedCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            _switchView.Enabled = ((ICommand)sender).CanExecute(_checked);
        }
        #endregion

        #region Properties

        public bool Checked
        {
            get { return _checked; }
            set
            {
                // _checked is assigned before the switch is changed, so the CheckedChange handler
                // then sees e.IsChecked equal to _checked and returns without running the command.
                if (value == _checked)
                    return;
                _checked = value;
                _switchView.Checked = _checked;
            }
        }

        #endregion
        #region Method
        protected override void InitializeViews(ViewGroup layout)
        {
            base.InitializeViews(layout);

            _switchView = layout.FindViewById<Switch>(Resource.Id.checkbox);

            // With no command, or one that refuses false, the switch starts disabled.
            if (SetCheckedCommand == null || !SetCheckedCommand.CanExecute(false))
                _switchView.Enabled = false;


            _switchView.CheckedChange += delegate(object s, CompoundButton.CheckedChangeEventArgs e)
            {
                if (e.IsChecked == _checked)
                    return;

                // Reaching this line means the user toggled the switch while the command was
                // missing or refused the new value.
                if (SetCheckedCommand == null || !SetCheckedCommand.CanExecute(e.IsChecked))
                    throw new InvalidOperationException("Switch Checked Value changed while command is null or can not be execute");

                // The field is updated before Execute, so a command that sets Checked back to the
                // same value stops at the equality check.
                _checked = e.IsChecked;

                SetCheckedCommand.Execute(e.IsChecked);
            };
        }

        protected override void Initialize()
        {
            base.Initialize();
            Orientation = Orientation.Horizontal;
            LayoutDirection = LayoutDirection.Rtl;
        }

        protected override int GetResourceId()
        {
            return Resource.Layout.preference_checkbox;
        }

        /// <summary>
        /// The new value is offered only to the command; the switch and _checked change only if
        /// something then sets Checked.
        /// </summary>
        protected override void OnClick(object sender, EventArgs e)
        {
            if (SetCheckedCommand != null && SetCheckedCommand.CanExecute(!_switchView.Checked))
                SetCheckedCommand.Execute(!_switchView.Checked);
        }
        #endregion



    }
}
