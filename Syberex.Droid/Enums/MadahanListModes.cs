namespace Syberex.Droid.Enums
{
    /// <summary>How the madahan list lays out its performers.</summary>
    public enum MadahanListModes
    {
        Grid,
        Linear
    }
}
