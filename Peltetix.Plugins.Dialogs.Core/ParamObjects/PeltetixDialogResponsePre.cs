using Peltetix.Plugins.Dialogs.Core.Enums;

namespace Peltetix.Plugins.Dialogs.Core.ParamObjects
{
    /// <summary>
    /// Paired with an older contract, IPeltetixDialogServicePre, which returns this instead of
    /// PeltetixDialogResponse.
    /// </summary>
    public class PeltetixDialogResponsePre
    {
        public DialogActions ButtonType { get; set; }
        public string UserInput { get; set; }
    }
}
