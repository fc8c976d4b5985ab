namespace Torrorex.Shared.Enums
{
    public enum UserActions
    {
        AppLaunch = 1,
        /// <summary>
        /// If the App version changes
        /// </summary>
        AppUpdate = 2,
        /// <summary>
        /// These numbers are explicit, so reordering the members keeps each action's code.
        /// </summary>
        VisitContent_Audio = 3,
        SelectSubject = 4,
        Purchasing = 5,
        DownloadContent_Audio = 6,
        VisitPage = 7,
        /// <summary>
        /// Buttons is just excuted user command 
        /// </summary>
        ClickButton=8,
        CancelledPurchasing=9
    }
}
