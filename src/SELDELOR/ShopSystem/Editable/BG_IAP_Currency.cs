/*
 * Currency kinds that a shop product can be priced in.
 */
namespace SELDELOR.ShopSystem.Editable
{
    public enum BG_IAP_Currency
    {
        RealMoney, Coins, Gift,
    }
}
