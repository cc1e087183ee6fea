namespace TorbeNex.AdsSystem.AdFormats
{
    /// <summary>
    /// Interstitial format component.
    /// </summary>
    public class BG_AdMob_Interstitial : BG_AdMob_DefaultFormat
    {
    }
}
