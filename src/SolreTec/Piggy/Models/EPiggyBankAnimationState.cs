/*
 * Declares three animation states, numbered 0 to 2 in the order shown.
 */
namespace SolreTec.Piggy.Models
{
    public enum EPiggyBankAnimationState
    {
        Idle,
        InBreakProccess,
        Broken
    }
}
