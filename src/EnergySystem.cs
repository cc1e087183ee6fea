/*
 * Tracks a regenerating energy resource as a scene singleton, using two parallel schemes. The
 * ...New fields keep the amount in PlayerPrefs and a timestamp under "sysString". Awake and a
 * repeating RegenerateEnergyNew credit one unit per regenerateRateNew seconds elapsed since that
 * timestamp, through AddEnergyGeneratedOverTime. The other scheme, started by SetupEnergy, raises
 * static events from property setters and ticks a realtime coroutine that adds one unit per
 * regenerateEnergySeconds, plus a timed unlimited-energy window. OnEnergyChangeAction is hooked in
 * OnEnable, so each change announced through it is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergySystem : MonoBehaviour
{

    internal delegate void OnAmountChange(int amount);
    internal delegate void OnStateChange(bool state);
    internal delegate void OnTimeChange(double time);

    internal static event OnAmountChange OnEnergyAmountChange;
    internal static event OnAmountChange OnMaxEnergyAmountChange;
    internal static event OnAmountChange OnRemainingTimeToRegenerateEnergy;

    internal static event OnStateChange OnUnlimitedEnergyStateChange;
    internal static event OnTimeChange OnUnlimitedEnergyTimeChange;

    public static EnergySystem Instance { get; private set; }

    [SerializeField]
    private int maxEnergy;
    [SerializeField]
    private int regenerateEnergySeconds;

    [Space]
    [SerializeField]
    private int currentEnergy;
    [SerializeField]
    private bool isUnlimitedEnergy;

    [Header("Dorbenor")]
    public int maxEnergyNew;
    public int currentEnergyNew;

    public int regenerateRateNew;

    public UnityEngine.Events.UnityAction OnEnergyChangeAction;

    public UnityEngine.Events.UnityAction RechargeTime;

    [Space(15)]
    public int passedTime;

    /// <summary>
    /// Spends only when enough energy is held; otherwise nothing changes and no event fires.
    /// Spending from a full bar restamps the time, so regeneration counts from now. Because the
    /// clamp's upper bound is the current amount, a negative val cannot raise it: with 5 held and
    /// val -3, the result 8 clamps back to 5.
    /// </summary>
    public void UseEnergyNew(int val)
    {
        if (currentEnergyNew >= val)
        {
            if (currentEnergyNew >= maxEnergyNew)
                PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
            currentEnergyNew = Mathf.Clamp(currentEnergyNew - val, 0, currentEnergyNew);
            OnEnergyChangeAction?.Invoke();
        }
    }

    [HideInInspector]
    public IEnumerator timeEnergy;

    /// <summary>
    /// Runs through InvokeRepeating every regenerateRateNew seconds. It credits the time elapsed
    /// since the stored stamp, then restarts the per-second TimeEnergy counter, which only runs
    /// while below maximum.
    /// </summary>
    public void RegenerateEnergyNew()
    {
        if (PlayerPrefs.HasKey("sysString"))
        {
            DateTime oldTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("sysString")));
            AddEnergyGeneratedOverTime(oldTime);
            passedTime = 0;
            if (timeEnergy != null)
            {
                StopCoroutine(timeEnergy);
                timeEnergy = null;
            }
            timeEnergy = TimeEnergy();
            if (currentEnergyNew < maxEnergyNew)
            {
                StartCoroutine(timeEnergy);
            }
        }
    }

    /// <summary>
    /// Counts passedTime up to regenerateEnergySeconds (not regenerateRateNew), one step per scaled
    /// second, and notifies RechargeTime on each step.
    /// </summary>
    IEnumerator TimeEnergy()
    {
        while (passedTime < regenerateEnergySeconds)
        {
            passedTime++;
            RechargeTime?.Invoke();
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Multiplies missing units by the rate and ignores progress already made on the current unit:
    /// 7 missing at 60 seconds gives 420.
    /// </summary>
    public float SecondsTillFull()
    {
        return (maxEnergyNew - currentEnergyNew) * regenerateRateNew;
    }

    /// <summary>
    /// A second instance destroys itself and keeps the first. The first instance loads the saved
    /// amount, or starts full on a first run. If a stamp exists, offline time is credited and the
    /// result is saved; otherwise the current time becomes the stamp.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (PlayerPrefs.HasKey("CurrentEnergyAmmount"))
        {
            currentEnergyNew = PlayerPrefs.GetInt("CurrentEnergyAmmount");
        }
        else
        {
            currentEnergyNew = maxEnergyNew;
        }

        if (PlayerPrefs.HasKey("sysString"))
        {
            DateTime oldTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("sysString")));
            AddEnergyGeneratedOverTime(oldTime);
            EnergyChangeCall();
        }
        else
        {
            PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
        }
    }

    private void Start()
    {
        // A zero delay makes the first regeneration check run immediately, then it repeats every
        // regenerateRateNew seconds.
        InvokeRepeating(nameof(RegenerateEnergyNew), 0.0f, (float)regenerateRateNew);
    }

    /// <summary>
    /// The result is clamped to 0..maxEnergyNew, so negative amounts subtract. Restamping the time
    /// makes the next elapsed-time credit count from this moment.
    /// </summary>
    public void AddEnergyNew(int ammount)
    {
        currentEnergyNew = Mathf.Clamp(currentEnergyNew + ammount, 0, maxEnergyNew);
        OnEnergyChangeAction?.Invoke();
        PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
    }

    void Update()
    {
        // The E key adds 10 and the F key removes 10, both through AddEnergyNew.
        if (Input.GetKeyDown(KeyCode.E))
            AddEnergyNew(10);
        if (Input.GetKeyDown(KeyCode.F))
            AddEnergyNew(-10);
    }

    private void OnEnable()
    {
        // The amount is written to PlayerPrefs only while this subscription is active, so changes
        // made while the component is disabled are not saved through it.
        OnEnergyChangeAction += EnergyChangeCall;
    }

    private void OnDisable()
    {
        OnEnergyChangeAction -= EnergyChangeCall;
    }

    public void EnergyChangeCall()
    {
        PlayerPrefs.SetInt("CurrentEnergyAmmount", currentEnergyNew);
    }

    private int _collectEnTime;
    private double _remainingUnlimitedEnergyTime;

    internal int CurrentEnergy
    {
        get { return currentEnergy; }
        private set { currentEnergy = value; OnEnergyAmountChange?.Invoke(currentEnergy); }
    }
    internal int RemainingTimeToCollectEnergy
    {
        get { return _collectEnTime; }
        private set { _collectEnTime = value; OnRemainingTimeToRegenerateEnergy?.Invoke(_collectEnTime); }
    }
    /// <summary>
    /// Counts whole units still missing after the one in progress, then adds that unit's remaining
    /// seconds. With max 10, current 7, 300 seconds per unit and 120 left: 2*300+120 = 720.
    /// </summary>
    internal int RemainingTimeToCollectAllEnergy
    {
        get { return ((maxEnergy - currentEnergy - 1) * regenerateEnergySeconds) + RemainingTimeToCollectEnergy; }
    }
    internal bool IsUnlimitedEnergy
    {
        get { return isUnlimitedEnergy; }
        private set { isUnlimitedEnergy = value; OnUnlimitedEnergyStateChange?.Invoke(isUnlimitedEnergy); }
    }
    private double RemainingUnlimitedEnergyTime
    {
        get { return _remainingUnlimitedEnergyTime; }
        set { _remainingUnlimitedEnergyTime = value; OnUnlimitedEnergyTimeChange?.Invoke(_remainingUnlimitedEnergyTime); }
    }

    private DateTime infiniteEnergyEnd;
    private DateTime pausedTime;
    Coroutine unlimitedEn;
    private bool isPaused;

    private bool CanBeUnlimitedEnergy
    {
        get { return (infiniteEnergyEnd - System.DateTime.Now).TotalSeconds > 0; }
    }

    /// <summary>
    /// Sets up the evented scheme. The property setters fire their events as each value is
    /// assigned. It then credits time since lastPlayedTime, starts GenerateEnergy, and starts the
    /// unlimited countdown if the end time is still in the future.
    /// </summary>
    internal void SetupEnergy(int maxEnergyAmount, int currentEnergyAmount, int remainingTimeToCollectNextEnergy,
        DateTime infiniteEnergyEndTime, DateTime lastPlayedTime)
    {
        this.maxEnergy = maxEnergyAmount;
        this.CurrentEnergy = currentEnergyAmount;
        this.infiniteEnergyEnd = infiniteEnergyEndTime;
        this.RemainingTimeToCollectEnergy = remainingTimeToCollectNextEnergy;
        // Assigning the field directly raises no state event here; UnlimitedEnergyCo raises it
        // when it starts.
        this.isUnlimitedEnergy = this.CanBeUnlimitedEnergy;
        RemainingTimeToCollectEnergy = regenerateEnergySeconds;
        Debug.Log("<color=cyan>SetupEnergy->AddEnergyGeneratedOverTime_3</color>");
        AddEnergyGeneratedOverTime(lastPlayedTime);
        StartCoroutine(GenerateEnergy());
        if (CanBeUnlimitedEnergy)
            unlimitedEn = StartCoroutine(UnlimitedEnergyCo());
    }

    void OnApplicationQuit()
    {
    }

    void OnApplicationFocus(bool focus)
    {
    }

    /// <summary>
    /// Counts down one per realtime second and fires the time event on each tick. The handle is
    /// cleared at the end so AddUnlimitedEnergy knows none is running. With 90.4 seconds left the
    /// loop runs 91 times and ends at -0.6.
    /// </summary>
    private IEnumerator UnlimitedEnergyCo()
    {
        double remainTime = (infiniteEnergyEnd - System.DateTime.Now).TotalSeconds;
        RemainingUnlimitedEnergyTime = remainTime;
        IsUnlimitedEnergy = true;
        while (RemainingUnlimitedEnergyTime > 0)
        {
            yield return new WaitForSecondsRealtime(1);
            RemainingUnlimitedEnergyTime--;
        }
        IsUnlimitedEnergy = false;
        unlimitedEn = null;
    }

    /// <summary>
    /// Non-positive hours are ignored. An expired window restarts from now, while an active one is
    /// extended: 30 minutes left plus 2 hours gives 2.5 hours. The countdown is restarted so it
    /// recomputes from the new end time.
    /// </summary>
    internal void AddUnlimitedEnergy(float hours)
    {
        if (hours <= 0)
            return;

        if (unlimitedEn != null)
            StopCoroutine(unlimitedEn);

        if ((System.DateTime.Now - infiniteEnergyEnd).TotalSeconds >= 0)
            infiniteEnergyEnd = System.DateTime.Now.AddHours(hours);
        else
            infiniteEnergyEnd = infiniteEnergyEnd.AddHours(hours);
        unlimitedEn = StartCoroutine(UnlimitedEnergyCo());
    }
    /// <summary>
    /// Requires regenerateRateNew above zero, since it is both divisor and modulus. Seconds already
    /// spent on the current unit (R - T) are added before dividing. With R=60, T=60 and 130 seconds
    /// elapsed, 2 units are generated and T becomes (60+60-10)%60 = 50. When the bar is already
    /// full, T is still updated but nothing is added. Otherwise the gain is capped at the room
    /// left.
    /// </summary>
    internal void AddEnergyGeneratedOverTime(System.DateTime lastPlayed)
    {
        if (RemainingTimeToCollectEnergy <= 0)
            RemainingTimeToCollectEnergy = regenerateRateNew;
        int generatedEnergy = Mathf.FloorToInt((float)((int)(System.DateTime.Now - lastPlayed).TotalSeconds + (regenerateRateNew - RemainingTimeToCollectEnergy)) / (float)regenerateRateNew);
        RemainingTimeToCollectEnergy = (regenerateRateNew + RemainingTimeToCollectEnergy - ((int)(System.DateTime.Now - lastPlayed).TotalSeconds % regenerateRateNew)) % regenerateRateNew;
        if (currentEnergyNew >= maxEnergyNew)
        {
            return;
        }
        generatedEnergy = Mathf.Clamp(generatedEnergy, 0, maxEnergyNew - currentEnergyNew);
        AddEnergyNew(generatedEnergy);
    }
    /// <summary>
    /// Nothing is added once at or above max unless exceedMaximum is set. Below max, the amount is
    /// not clamped: with max 10 and 9 held, adding 5 gives 14.
    /// </summary>
    internal void AddEnergy(int amount, bool exceedMaximum = false)
    {
        if (!exceedMaximum)
            if (CurrentEnergy >= maxEnergy)
                return;
        Debug.Log("<color=cyan>AddEnergy</color>");
        CurrentEnergy += amount;
    }

    /// <summary>
    /// The amount is not capped, so purchases can exceed maxEnergyNew. The purchase event is logged
    /// only for positive amounts. The change is saved, and the stamp is reset so regeneration
    /// counts from now.
    /// </summary>
    internal void AddEnergyShop(int amount)
    {
        currentEnergyNew += amount;
        if (amount > 0)
        {
            FirebaseAnalyticsEvents.LogDependentEvent("buy_energy_" + amount.ToString());
        }
        OnEnergyChangeAction?.Invoke();
        PlayerPrefs.SetString("sysString", DateTime.Now.ToBinary().ToString());
    }

    /// <summary>
    /// Spending is free while the unlimited window is active. The clamp keeps the result at or
    /// above 0 and stops negative amounts from adding energy.
    /// </summary>
    internal void UseEnergy(int amount)
    {
        if (CanBeUnlimitedEnergy)
            return;
        CurrentEnergy = Mathf.Clamp(CurrentEnergy - amount, 0, CurrentEnergy);
    }

    /// <summary>
    /// GenerateEnergy does not need to be restarted: a copy waiting on a full bar resumes once
    /// current drops below the new max.
    /// </summary>
    internal void ExpandMaxEnergy(int amount)
    {
        maxEnergy += amount;
        OnMaxEnergyAmountChange?.Invoke(maxEnergy);
    }

    /// <summary>
    /// Each inner pass waits while the app is paused, then one realtime second, then decrements the
    /// countdown. When the countdown reaches zero it is reset and one unit is added. Once full, it
    /// waits until energy drops below max and starts a fresh copy of itself; this copy then ends.
    /// </summary>
    private IEnumerator GenerateEnergy()
    {
        if (RemainingTimeToCollectEnergy <= 0)
            RemainingTimeToCollectEnergy = regenerateEnergySeconds;
        while (CurrentEnergy < maxEnergy)
        {
            while (RemainingTimeToCollectEnergy > 0 && CurrentEnergy < maxEnergy)
            {
                yield return new WaitWhile(() => isPaused);
                yield return new WaitForSecondsRealtime(1);
                RemainingTimeToCollectEnergy--;
            }
            if (RemainingTimeToCollectEnergy <= 0)
                RemainingTimeToCollectEnergy = regenerateEnergySeconds;
            if (CurrentEnergy < maxEnergy)
                AddEnergy(1);
        }

        yield return new WaitWhile(() => CurrentEnergy >= maxEnergy);
        StartCoroutine(GenerateEnergy());
    }

    /// <summary>
    /// Pausing freezes GenerateEnergy's countdown through isPaused and records the moment in
    /// pausedTime.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            pausedTime = System.DateTime.Now;
        }
        isPaused = pause;
    }
}
