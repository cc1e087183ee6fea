using System;
using TorbeNex.AdsSystem.Core;
using UnityEngine;

namespace TorbeNex.AdsSystem.AdFormats
{
    public class BG_AdMob_DefaultFormat : MonoBehaviour
    {
        public BG_AdMob_AdUnitId adUnit;

        public static event Action<BG_AdMob_AdUnitId> OnAdFailedToShow;

        /// <summary>
        /// The unit's id on the platform of this build.
        /// </summary>
        protected string AdUnitId
        {
#if UNITY_IOS
            get { return adUnit.AdUnitIdIos; }
#else
            get { return adUnit.AdUnitIdAndroid; }
#endif
        }

        /// <summary>
        /// Marks the unit not loaded until AdLoaded sets it again.
        /// </summary>
        public virtual void Load(BG_AdMob_AdUnitId adUnit)
        {
            adUnit.isLoaded = false;
            this.adUnit = adUnit;
        }

        public virtual void Show()
        {
        }

        public virtual void Hide()
        {
        }

        public virtual Vector2 BannerSize()
        {
            return Vector2.zero;
        }

        protected virtual void AdLoaded()
        {
            adUnit.isLoaded = true;
        }

        protected virtual void AdShown()
        {
            adUnit.AdShown();
        }

        protected virtual void AdClosed()
        {
            adUnit.AdClosed();
        }

        protected void AdFailedToShow()
        {
            OnAdFailedToShow?.Invoke(adUnit);
        }
    }
}
