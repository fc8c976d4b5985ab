/*
 * Confirm settings, inheriting the three button labels and defaults, plus an InputType.
 */
using System;

namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class PromptConfig : ConfirmConfig
    {
        public Type InputType { get; set; }
    }
}
