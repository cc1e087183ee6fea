using Economy;
using UnityEngine;
using UnityEngine.Events;


namespace Firebase
{
    /// <summary>
    /// Startup hook that loads the player's inventory, achievements and events once the scene starts.
    /// </summary>
    public class FirebaseCustomController : MonoBehaviour
    {
        public static FirebaseCustomController instance;


        public string userInventoryDefaultsJson = "";
        public string achievementsDefaultJson = "";
        public bool remoteDataFetched;

        private void Awake()
        {
            // A later instance overwrites the static reference.
            instance = this;
        }

        /// <summary>
        /// This runs in Start, not Awake, so the EconomyManager and AchievementController instances
        /// set up in Awake already exist.
        /// </summary>
        void Start()
        {
            EconomyManager.instance.inventory.LoadInventory();
            AchievementController.Instance.LoadAchievements();
            BG_EventController.Instance.LoadEvents();
        }
    }
}
