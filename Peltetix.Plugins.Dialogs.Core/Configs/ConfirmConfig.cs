/*
 * Labels for a confirm dialog's buttons; positive and negative have Persian defaults, NuteralText
 * starts empty.
 */
namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class ConfirmConfig
    {
        public string PositiveText { get; set; } = "تایید";
        public string NegativeText { get; set; } = "انصراف";
        public string NuteralText { get; set; } = string.Empty;
    }
}
