using UnityEngine;

/// <summary>
/// The coin burst shown when idle cash is paid out.
/// </summary>
public class RedeemableCoin : MonoBehaviour
{
    [SerializeField] private Animator coinsAnimator;

    public void redeemCoins(bool boosted)
    {
        coinsAnimator.SetTrigger(boosted ? "RedeemBoosted" : "Redeem");
    }
}
