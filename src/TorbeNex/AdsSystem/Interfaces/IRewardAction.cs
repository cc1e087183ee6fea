/*
 * Single-method contract whose implementers grant a reward through CollectReward.
 */
namespace TorbeNex.AdsSystem.Interfaces
{
    public interface IRewardAction
    {
        void CollectReward();
    }
}
