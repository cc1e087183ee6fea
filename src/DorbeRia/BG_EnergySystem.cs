namespace DorbeRia
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Singleton energy holder; Awake keeps the first instance and destroys any later one, so
    /// scenes may each carry a copy.
    /// </summary>
    public class BG_EnergySystem : MonoBehaviour
    {
        public static BG_EnergySystem Instance;

        public int currentEnergy;
        public int maxEnergy;
        [Space(10)]
        [Tooltip("Give 1 energy every regenerateRate second")]
        public float regenerateRate;
        
        public UnityAction OnEnergyChange;
        public UnityAction OnRechargeTimeChange;

        System.Collections.IEnumerator addEnergyCo;
        
        private bool inventoryLoaded;

        [Space(10)]
        [ReadOnly] [SerializeField] string lastPlayed_DateTime;
        [ReadOnly] [SerializeField] int secondsPast;
        [ReadOnly] [SerializeField] public int remainingTimeToCollectEnergy;
        private bool gameActive = true;

        public delegate void AchievementIncrement(GoalType goalType, int amount);
        public static event AchievementIncrement OnAchievementIncrement;

        /// <summary>
        /// Instance is never cleared here, so after the first object is destroyed every later copy
        /// is destroyed too.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            Instance = this;
        }

        IEnumerator Start()
        {
            inventoryLoaded = true;

            yield return null;
        }

        private void Update()
        {
            // Keyboard shortcuts: E adds, F spends and B buys 20 energy; after adding or buying, a
            // full bar zeroes the recharge countdown.
            if (Input.GetKeyDown(KeyCode.E))
            {
                AddEnergy(20);
                if (currentEnergy >= maxEnergy)
                    remainingTimeToCollectEnergy = 0;
            }

            if (Input.GetKeyDown(KeyCode.F))
            {
                UseEnergy(20);
            }

            if (Input.GetKeyDown(KeyCode.B))
            {
                BuyEnergy(20);

                if (currentEnergy >= maxEnergy)
                    remainingTimeToCollectEnergy = 0;

            }
        }


        public void AddEnergy(int val)
        {
        }
        public void BuyEnergy(int val)
        {
        }

        public void UseEnergy(int val)
        {
        }

        private void ChangeEnergyAmmount(int val, bool canGoOwer = false)
        {
        }

        public void SetEnergyAmount(int val)
        {
        }

        IEnumerator AddEnergyGeneratedOverTime(DateTime lastPlayed)
        {
            yield return null;
        }

        IEnumerator AddEnergyCo()
        {
            yield return null;
        }

        public float SecondsTillFull()
        {
            return 0;
        }

        /// <summary>
        /// Saving happens on focus loss rather than only on quit, because mobile apps are often
        /// suspended and killed without OnApplicationQuit.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if(focus == false)
            {
                gameActive = false;

                BG_EventController.Instance.SaveChanges();
                AchievementController.Instance.SaveAchievements();
            }
        }

        /// <summary>
        /// Waits for the economy manager before reading the saved time, since generated energy
        /// depends on it existing.
        /// </summary>
        IEnumerator EnergyOverTimeCoroutine()
        {
            yield return new WaitUntil(() => Economy.EconomyManager.instance != null);

            gameActive = true;

            // The saved string is a DateTime.ToBinary value written as decimal text; a missing key
            // returns an empty string, which Convert.ToInt64 cannot parse.
            DateTime lastPlayed = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastPlayedDateTime")));

            StartCoroutine(AddEnergyGeneratedOverTime(lastPlayed));
        }

       
        /// <summary>
        /// Writes the same key in the same format that EnergyOverTimeCoroutine reads back.
        /// </summary>
        private void OnApplicationQuit()
        {
            PlayerPrefs.SetString("LastPlayedDateTime", System.DateTime.Now.ToBinary().ToString());
        }

        private void SaveLastPlayedTime()
        {
            PlayerPrefs.SetString("LastPlayedDateTime", System.DateTime.Now.ToBinary().ToString());
        }

       
    }
}
