/*
 * Holds the player's balances, energy and ad state in a ScriptableObject. It persists all of them
 * as JSON in PlayerPrefs, under the current profile's name followed by "LocalUserInventory".
 * LoadInventory either overwrites the fields from that entry or, for a profile without one, writes
 * the current values as its first entry. Each Add and Set method, and each successful TryToSpend,
 * calls SaveInventory at once, so the stored JSON follows every such change.
 */
using UnityEngine;

namespace Economy.Inventory {
    [CreateAssetMenu(fileName = "UserInventory", menuName = "Economy/UserInventory", order = 0)]
    public class UserInventory : ScriptableObject {
        
        public delegate void AdsAreRemoved();
        /// <summary>
        /// Raised by SetAdsAreRemoved before saving, whether the flag is being set or cleared.
        /// </summary>
        public static event AdsAreRemoved OnAdsAreRemoved;
        
        /// <summary>
        /// These are the asset's starting values; a profile without a saved entry gets whatever the
        /// object holds when LoadInventory runs, apart from coins and stars.
        /// </summary>
        public int hintsBalance = 3;
        public int skipsBalance = 1;
        public int timeBalance = 3;
        
        public int coinsBalance = 0;
        public int starsBalance = 0;
        public int currentEnergy = 100;

        /// <summary>
        /// Limit used by EconomyManager.IncrementAdsCounter; adsCountdown is the running count that
        /// it resets to 0.
        /// </summary>
        public int levelsBeforeAd;
        public int adsCountdown;
        public bool adsAreRemoved;

        private string GetJson() {
            // JsonUtility writes the serializable public fields, so the static event is not part
            // of the saved data.
            return JsonUtility.ToJson(this);
        }

        private void LoadFromJson(string json) {
            // FromJsonOverwrite changes only the fields present in the JSON, so fields missing
            // from a stored entry keep their current values.
            JsonUtility.FromJsonOverwrite(json,this);
            Debug.Log("Loaded data from json" + " ----- " + "Stars amount: "+ this.starsBalance);
        }

		public void LoadInventory()
		{
			// Coins and stars are cleared first, so they are 0 when no entry exists or the entry
			// lacks them, while hints, skips, time and energy carry over from the object's current
			// state.
			coinsBalance = 0;
			starsBalance = 0;
			Debug.Log("Loading inventory for current profile: " + BG_ProfileData.Instance.profileName);
			if (PlayerPrefs.HasKey(BG_ProfileData.Instance.profileName + "LocalUserInventory")) {
				Debug.Log("Invnetory exists for current profile");
				LoadFromJson(PlayerPrefs.GetString(BG_ProfileData.Instance.profileName + "LocalUserInventory"));
			}
			else
			{
				Debug.Log("Inventory doesnt exist for current profile");
				// Writes the entry at once, so the next load for this profile takes the branch
				// above.
				PlayerPrefs.SetString(BG_ProfileData.Instance.profileName+"LocalUserInventory", GetJson());
			}
		}

		public void SaveInventory() {
			PlayerPrefs.SetString(BG_ProfileData.Instance.profileName + "LocalUserInventory", GetJson());
		}

		public void SaveInventoryInEditor() {
			
		}
		
        public void AddCoins(int num) {
            coinsBalance += num;
            SaveInventory();
        }

        public void AddHints(int num) {
            hintsBalance += num;      
            // Analytics are logged only for positive amounts, with the amount in the event name:
            // AddHints(5) logs "buy_hints_5". A negative num lowers the balance without any check.
            if (num > 0)
            {
	            FirebaseAnalyticsEvents.LogDependentEvent("buy_hints_" + num, FirebaseAnalyticsEvents.LogType.RegularOnly,
		            FirebaseAnalyticsEvents.Suffix.none, false);
            }
            SaveInventory();
        }
        public void AddSkips(int num) {
            skipsBalance += num;
            if (num > 0)
            {
	            FirebaseAnalyticsEvents.LogDependentEvent("buy_skips_" + num, FirebaseAnalyticsEvents.LogType.RegularOnly,
		            FirebaseAnalyticsEvents.Suffix.none, false);	            
            }
            SaveInventory();
        }
        public void AddStars(int num) {
            starsBalance += num;
            SaveInventory();
        }

        public void AddTime(int num) {
            timeBalance += num;
            
            if (num > 0)
            {
	            FirebaseAnalyticsEvents.LogDependentEvent("buy_time_" + num, FirebaseAnalyticsEvents.LogType.RegularOnly,
		            FirebaseAnalyticsEvents.Suffix.none, false);
            }
            SaveInventory();
        }

        public void SetEnergy(int amount)
        {
            currentEnergy = amount;
            SaveInventory();
        }

        public int GetEnergy()
        {
            return currentEnergy;
        }

        public void SetAdsCounter(int num) {
            adsCountdown = num;
            SaveInventory();
        }

        public void SetAdsAreRemoved(bool removed) {
            adsAreRemoved = removed;
            OnAdsAreRemoved?.Invoke();
            SaveInventory();
        }

        public int GetAdsCounter() {
            return adsCountdown;
        }

        /// <summary>
        /// The Has methods only read state and use &gt;=, so HasHints(3) is true with exactly 3
        /// hints.
        /// </summary>
        public bool HasCoins(int num) {
            return coinsBalance >= num;
        }
        public bool HasHints(int num) {
            return hintsBalance >= num;
        }
        public bool HasSkips(int num) {
            return skipsBalance >= num;
        }
        public bool HasStarts(int num) {
            return starsBalance >= num;
        }
        public bool HasTime(int num) {
            return timeBalance >= num;
        }

        /// <summary>
        /// The check and the subtraction go together: with 2 hints, TryToSpendHints(3) returns
        /// false, leaves 2 and does not save; only a successful spend saves.
        /// </summary>
        public bool TryToSpendCoins(int num) {
            if (coinsBalance >= num) {
                coinsBalance -= num;
                SaveInventory();
                return true;
            }
            return false;
        }
        public bool TryToSpendHints(int num) {
            if (hintsBalance >= num) {
                hintsBalance -= num;
                SaveInventory();
                return true;
            }
            return false;
        }
        public bool TryToSpendSkips(int num) {
            if (skipsBalance >= num) {
                skipsBalance -= num;
                SaveInventory();
                return true;
            }
            return false;
        }
        public bool TryToSpendStars(int num) {
            if (starsBalance >= num) {
                starsBalance -= num;
                SaveInventory();
                return true;
            }
            return false;
        }
        public bool TryToSpendTime(int num) {
            if (timeBalance >= num) {
                timeBalance -= num;
                SaveInventory();
                return true;
            }
            return false;
        }

    }
}
