using TorbeNex.AdsSystem.Core;
using UnityEngine;

namespace TorbeNex.AdsSystem.AdFormats
{
    /// <summary>
    /// Rewarded video format component.
    /// </summary>
    public class BG_AdMob_RewardedVideo : BG_AdMob_DefaultFormat
    {
    }
}
