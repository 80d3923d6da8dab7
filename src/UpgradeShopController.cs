using Frictionless;
using UnityEngine;

/// <summary>
/// Pays for the unlocks and upgrades that CanonView and SupporterView ask for.
/// </summary>
[RequireComponent(typeof(UpgradeShopView))]
public class UpgradeShopController : MonoBehaviour
{
    /// <summary>
    /// The level the shop was opened from, to go back to; -1 means it was opened from the menu.
    /// </summary>
    public static int currentLevel = -1;

    [SerializeField] private UpgradeShopView view;

    private void Start()
    {
        // The view's Awake has already reset the ServiceFactory and registered the MessageRouter.
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UnlockAndUpgradeCanonMessage>(HandleUnlockAndUpgradeCanonMessage);
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UnlockAndUpgradeSupporterMessage>(HandleUnlockAndUpgradeSupporterMessage);
    }

    private void HandleUnlockAndUpgradeCanonMessage(UnlockAndUpgradeCanonMessage message)
    {
        // No upgrade stats means nothing is left to buy.
        var stat = message.CanonData.UpgradeStatData;
        if (stat == null || !Pay(stat.goldCost))
        {
            return;
        }

        message.CanonData.Upgrade();
        view.canonView.UpdateView();
    }

    private void HandleUnlockAndUpgradeSupporterMessage(UnlockAndUpgradeSupporterMessage message)
    {
        var stat = message.SupporterData.UpgradeStatData;
        if (stat == null || !Pay(stat.goldCost))
        {
            return;
        }

        message.SupporterData.Upgrade();
        view.supporterView.UpdateView();
    }

    /// <summary>
    /// Takes the cost from the gold and updates the gold label, or shows the not-enough-gold box.
    /// </summary>
    private bool Pay(int goldCost)
    {
        if (GameUtils.Gold < goldCost)
        {
            view.ShowNotEnoughGold();
            return false;
        }

        GameUtils.Gold -= goldCost;
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UpdateMoneyMessage { Gold = GameUtils.Gold });
        return true;
    }
}
