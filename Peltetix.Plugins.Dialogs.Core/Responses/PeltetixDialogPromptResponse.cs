/*
 * Prompt result whose own Input hides the inherited Input, so reads depend on the static type.
 */
namespace Peltetix.Plugins.Dialogs.Core.Responses
{
    public class PeltetixDialogPromptResponse : PeltetixDialogResponse
    {
        public string Input { get; set; }
    }
}
