// Host control for the Unity IAP stand-in (stubs/Purchasing), written for this project: not part of Unity.
namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>False (the default, and after Reset): every store purchase is declined. Only a test may set it.</summary>
        public static bool StorePays
        {
            get => UnityEngine.Purchasing.StandInStore.pays;
            set => UnityEngine.Purchasing.StandInStore.pays = value;
        }
    }
}
