/*
 * Thirteen locations with implicit numbering, so inserting a member shifts the numeric value of
 * every later one.
 */
namespace TorbeNex.AdsSystem.Editable
{
    public enum Location
    {
        LevelComplete,
        LevelEnd,
        MainMenu,
        ShopItemCoins,
        Gameplay,
        DoubleCoins,
        FreeHint,
        FreeTime,
        Day_1_Double,
        Day_2_Double,
        Day_3_Double,
        Day_4_Double,
        Day_5_Double,
    }
}
