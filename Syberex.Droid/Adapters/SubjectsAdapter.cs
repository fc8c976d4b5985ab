/*
 * List adapter that swaps the row layout for two placeholder models: a loading row for
 * SubjectProgressModel and an error row for SubjectNoConnectionError. Any other item keeps the
 * template id the base adapter passed in.
 */
using Android.Content;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using System;
using Syberex.Core.PModels;

namespace Syberex.Droid.Adapters
{
    public class SubjectsAdapter : MvxAdapter
    {
        public SubjectsAdapter(Context context) : base(context)
        {
        }

        public SubjectsAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public SubjectsAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override IMvxListItemView CreateBindableView(object dataContext, int templateId)
        {
            if (dataContext is SubjectProgressModel)
            {
                templateId = Resource.Layout.ListItem_SubCategoryProgress;
            }
            else if (dataContext is SubjectNoConnectionError)
            {
                templateId = Resource.Layout.ListItem_SubCategoryNoConnectionError;
            }
            // The template id has been replaced only for the two placeholder types before the base
            // adapter inflates and binds the row.
            return base.CreateBindableView(dataContext, templateId);
        }
    }
}
