/*
 * A dialog fragment built only from its arguments. NewInstance packs the title, the items, the
 * selected position, the negative button's text and the request key into a Bundle, from which
 * Android can recreate the fragment. OnCreateDialog wraps an inflated custom layout in an
 * AlertDialog, with one TextView per item. Tapping an item publishes its position as text and then
 * dismisses the dialog. The negative button is set up by the base class's
 * FindAndSetNegativeButton. TitleKey, NagativeButtonKey and RequestKey are also defined by that
 * base class.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Peltetix.Plugins.Dialogs.Droid.Dialogs.Abstracts;

namespace Peltetix.Plugins.Dialogs.Droid.Dialogs
{
    /// <summary>
    /// A titled list to pick one item from; the pick publishes ListItemSelection with the item's
    /// position as input, and the negative button closes it.
    /// </summary>
    public class ListPreferenceDialog : PeltetixDialog
    {
        private const string ListKey = "List";
        private const string SelectedKey = "Selected";

        public static ListPreferenceDialog NewInstance(string title, string[] list, int selectedItemPosition, string nagativeButtonName, string requestKey)
        {
            var fragment = new ListPreferenceDialog();
            var arguments = new Bundle();
            arguments.PutString(TitleKey, title);
            // The items are stored as a single string and split again on newlines when read:
            // ["a","b"] becomes "a\nb" and then two items again. An item that contains a newline
            // comes back as two items. An empty array comes back as one empty item.
            arguments.PutString(ListKey, string.Join("\n", list));
            arguments.PutInt(SelectedKey, selectedItemPosition);
            arguments.PutString(NagativeButtonKey, nagativeButtonName);
            arguments.PutString(RequestKey, requestKey);
            fragment.Arguments = arguments;
            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(CreateCustomView());
            return builder.Create();
        }

        private View CreateCustomView()
        {
            // Inflated with no parent, because the AlertDialog hosts the view.
            View group = LayoutInflater.From(Context).Inflate(Resource.Layout.view_dialog_list_selectable, null);
            group.FindViewById<TextView>(Resource.Id.txt_title).Text = Arguments.GetString(TitleKey);
            var items = group.FindViewById<LinearLayout>(Resource.Id.list_items);
            var list = Arguments.GetString(ListKey).Split('\n');
            for (var i = 0; i < list.Length; i++)
            {
                // A copy made for each pass, so each click handler keeps its own index rather than
                // the loop's shared variable.
                var position = i;
                // Only the item whose index matches the stored position is marked. A position
                // outside the list marks no item.
                var item = new TextView(Context) { Text = list[i], Selected = i == Arguments.GetInt(SelectedKey) };
                item.Click += (s, e) =>
                {
                    // The input is the index as text, so the third item sends "2".
                    PublishDialogFragmentResultMessage(Core.Enums.DialogActions.ListItemSelection, position.ToString());
                    Dismiss();
                };
                items.AddView(item);
            }
            // The negative button's text comes from the arguments, like everything else in this
            // view.
            FindAndSetNegativeButton(group, Arguments.GetString(NagativeButtonKey));
            return group;
        }
    }
}
