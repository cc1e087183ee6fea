using GoogleMobileAds.Api;
using TorbeNex.AdsSystem.Core;
using UnityEngine;

namespace TorbeNex.AdsSystem.AdFormats
{
    /// <summary>
    /// Banner format component.
    /// </summary>
    public class BG_AdMob_Banner : BG_AdMob_DefaultFormat
    {
        private BannerView bannerView;

        /// <summary>
        /// The SDK shows a banner once it loads, so it is hidden until a placement shows it.
        /// </summary>
        public override void Load(BG_AdMob_AdUnitId adUnit)
        {
            base.Load(adUnit);
            bannerView = new BannerView(AdUnitId, AdSize.Banner, AdPosition.Bottom);
            bannerView.OnBannerAdLoaded += () => { bannerView.Hide(); AdLoaded(); };
            bannerView.LoadAd(new AdRequest());
        }

        public override void Show()
        {
            bannerView.Show();
        }

        public override void Hide()
        {
            bannerView.Hide();
        }

        public override Vector2 BannerSize()
        {
            return new Vector2(bannerView.GetWidthInPixels(), bannerView.GetHeightInPixels());
        }
    }
}
