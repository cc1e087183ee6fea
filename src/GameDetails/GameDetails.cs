/*
 * Project-level settings asset holding version flags, store and privacy links, share texts and
 * language defaults; its methods open the stored links with Application.OpenURL.
 */
using UnityEngine;

namespace GameDetails
{
    /// <summary>
    /// Adds a GameDetails entry to the editor's Create menu for making this asset.
    /// </summary>
    [CreateAssetMenu(fileName = "GameDetails", menuName = "GameDetails", order = 0)]
    public class GameDetails : ScriptableObject
    {
        [Header("Version")] public bool isProVersion;
        public string packageName;
        public int gameVersionNumber;
        public int gameVersionName;
        
        [Header("Links")] public string appleStoreLink;
        public string steamStoreLink;

        [Header("Privacy")]
        public string googlePlayPrivacyLink;
        public string appleStorePrivacyLink;
        public string steamStorePrivacyLink;
        public string proVersionPrivacyLink;
        
        [Header("Share")]
        public ScriptableText googlePlayShareText;
        public ScriptableText appleStoreShareText;
        public ScriptableText steamShareText;

        [Header("Language")] public bool useSystemLanguageOnFirstEntry = true;
        public SystemLanguage predefinedLanguage;
        
        [Header("Misc")]
        public string creditsLink;
        
        
        /// <summary>
        /// Opens steamStoreLink through OpenGamePage.
        /// </summary>
        public void RateTheGame()
        {
            OpenGamePage();
        }

        void OpenGamePage()
        {
            Application.OpenURL(steamStoreLink);
        }

        public void OpenPrivacy()
        {
            // Only the pro-version link is opened; without isProVersion the call does nothing.
            if (isProVersion)
            {
                Application.OpenURL(proVersionPrivacyLink);
            }
        }

        public void OpenCreditsLink()
        {
            Application.OpenURL(creditsLink);
        }

        public void ShareGame()
        {
        }
    }
}
