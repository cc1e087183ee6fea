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

        /// <summary>
        /// A frame on, when every Start (the inventory's load among them) has run, reads the saved
        /// energy from the profile's inventory, then credits the time away and starts the regeneration.
        /// </summary>
        IEnumerator Start()
        {
            yield return new WaitUntil(() => Economy.EconomyManager.instance != null);
            yield return null;
            currentEnergy = Economy.EconomyManager.instance.inventory.GetEnergy();
            inventoryLoaded = true;

            // On a first run the clock starts now, so no time away is credited.
            if (!PlayerPrefs.HasKey("LastPlayedDateTime"))
                SaveLastPlayedTime();
            StartCoroutine(EnergyOverTimeCoroutine());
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
            ChangeEnergyAmmount(val);
        }
        public void BuyEnergy(int val)
        {
            ChangeEnergyAmmount(val, true);
        }

        public void UseEnergy(int val)
        {
            if (currentEnergy >= val)
            {
                ChangeEnergyAmmount(-val);
                OnAchievementIncrement?.Invoke(GoalType.SPEND_ENERGY, val);
            }
        }

        /// <summary>
        /// Never below 0 and, unless canGoOwer, never past maxEnergy, though a bar already past it is
        /// not lowered. Once the inventory is read, the new amount is saved there.
        /// </summary>
        private void ChangeEnergyAmmount(int val, bool canGoOwer = false)
        {
            currentEnergy = Mathf.Clamp(currentEnergy + val, 0, canGoOwer ? int.MaxValue : Mathf.Max(maxEnergy, currentEnergy));
            if (inventoryLoaded)
                Economy.EconomyManager.instance.inventory.SetEnergy(currentEnergy);
            OnEnergyChange?.Invoke();
        }

        public void SetEnergyAmount(int val)
        {
            ChangeEnergyAmmount(val - currentEnergy, true);
        }

        /// <summary>
        /// One energy for each whole regenerateRate seconds since lastPlayed (none for a clock set
        /// back); the rest of a period counts on in AddEnergyCo.
        /// </summary>
        IEnumerator AddEnergyGeneratedOverTime(DateTime lastPlayed)
        {
            secondsPast = (int)(DateTime.Now - lastPlayed).TotalSeconds;
            AddEnergy(Mathf.Max(0, secondsPast / (int)regenerateRate));
            remainingTimeToCollectEnergy = (int)regenerateRate - secondsPast % (int)regenerateRate;
            OnRechargeTimeChange?.Invoke();
            addEnergyCo = AddEnergyCo();
            StartCoroutine(addEnergyCo);
            yield return null;
        }

        /// <summary>
        /// Below max, counts the time to the next energy down each second; at 0 it gives 1 energy and
        /// a new period starts. A countdown zeroed at a full bar starts a whole period.
        /// </summary>
        IEnumerator AddEnergyCo()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                if (currentEnergy < maxEnergy)
                {
                    if (remainingTimeToCollectEnergy <= 0)
                        remainingTimeToCollectEnergy = (int)regenerateRate;
                    remainingTimeToCollectEnergy--;
                    if (remainingTimeToCollectEnergy <= 0)
                    {
                        AddEnergy(1);
                        remainingTimeToCollectEnergy = (int)regenerateRate;
                    }
                    OnRechargeTimeChange?.Invoke();
                }
            }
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
