namespace Syberex.Core.ViewModels
{
    /// <summary>
    /// A screen that hosts the audio player.
    /// </summary>
    public interface IPlayerOwnerViewModel
    {
    }
}
