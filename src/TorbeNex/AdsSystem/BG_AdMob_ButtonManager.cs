/*
 * Links a UI Button to one ad location and ad type. While the button is enabled it is registered
 * with the singleton ad manager, which polls readiness and calls OnAdReady once an ad can be
 * shown. At that call the button is optionally made interactable and its graphic shown, and the
 * ready event fires. The manager then drops the button from its list, so the call comes at most
 * once until the button is disabled and enabled again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TorbeNex.AdsSystem.Core;
using TorbeNex.AdsSystem.Editable;
using static TorbeNex.AdsSystem.Core.BG_AdMob_AdUnitId;

namespace TorbeNex.AdsSystem
{
    [RequireComponent(typeof(Button))]
    public class BG_AdMob_ButtonManager : MonoBehaviour
    {
        [Header("Ad placement")]
        [SerializeField] private Location location;
        [SerializeField] private AdType adType;

        [Header("Automation")]
        [SerializeField] private bool automatedVisibility = false;
        [SerializeField] private bool automatedInteractibility = true;

        [Header("Ad ready events")]
        [Space]
        [SerializeField] private UnityEvent onAdNotReady;
        [SerializeField] private UnityEvent onAdReady;

        internal Location Location => location;
        internal AdType AdType => adType;

        private bool isAdReady = false;
        private Button _button;

        /// <summary>
        /// Fetched on first use; RequireComponent ensures this GameObject has a Button to find.
        /// </summary>
        private Button Button
        {
            get
            {
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }
                return _button;
            }
        }
        /// <summary>
        /// Needs the manager's Awake to have set its static instance before this runs.
        /// </summary>
        private void OnEnable()
        {
            BG_AdMob_Manager.instance.ADS_Subscribe(this);
        }
        private void OnDisable()
        {
            BG_AdMob_Manager.instance.ADS_Unsubscribe(this);
        }
        internal void OnAdReady()
        {
            isAdReady = true;
            if (automatedInteractibility)
            {
                Button.interactable = true;
            }
            if (automatedVisibility)
            {
                Button.targetGraphic.enabled = true;
            }
            onAdReady?.Invoke();
        }
        /// <summary>
        /// Forwards to the manager, which resets the manual limit on every placement with this
        /// button's location and ad type.
        /// </summary>
        public void ActivateManualLimit()
        {
            BG_AdMob_Manager.instance.ActivateManualLimit(location, adType);
        }
    }
}
