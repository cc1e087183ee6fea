namespace TorbeNex.AdsSystem.AdFormats
{
    /// <summary>
    /// Banner format component.
    /// </summary>
    public class BG_AdMob_Banner : BG_AdMob_DefaultFormat
    {
    }
}
