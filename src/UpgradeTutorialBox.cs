/*
 * Shows the upgrade tutorial overlay; Setup loads the prefab once, keeps it in a static field and
 * reactivates it on later calls. On start it sets two pointers bobbing without end and shows the
 * steel cannon's gold cost on the first tab. Its buttons switch to the back tab and raise the
 * tutorial messages that the upgrade shop view handles.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Frictionless;

public class UpgradeTutorialBox : BaseBox
{
    [SerializeField] private RectTransform pointer;
    [SerializeField] private RectTransform backPointer;
    [SerializeField] private CanonData steelCanonData;
    [SerializeField] private Text costText;
    [SerializeField] private GameObject canonTab;
    [SerializeField] private GameObject backTab;

    /// <summary>
    /// Holds the one instantiated overlay across Setup calls.
    /// </summary>
    private static GameObject instance;

    public static UpgradeTutorialBox Setup()
    {
        if (instance == null)
            instance = Instantiate(Resources.Load("Valrerel/Prefabs/Boxs/UpgradeTutorialBox") as GameObject);

        instance.SetActive(true);

        return instance.GetComponent<UpgradeTutorialBox>();
    }

    protected override void OnStart()
    {
        base.OnStart();
        var tempPos = pointer.anchoredPosition;
        // With -1 loops and Yoyo the pointer moves 30 units up and back, 0.4 s each way, forever.
        pointer.DOAnchorPos(tempPos + new Vector2(0, 30f), 0.4f).SetLoops(-1, LoopType.Yoyo);
        tempPos = backPointer.anchoredPosition;
        backPointer.DOAnchorPos(tempPos + new Vector2(-30f, 0), 0.4f).SetLoops(-1, LoopType.Yoyo);

        var steelStat = steelCanonData.UpgradeStatData;
        costText.text = steelStat.goldCost.ToString();
        canonTab.SetActive(true);
        backTab.SetActive(false);
    }

    public void OnClickUpgrade()
    {
        canonTab.SetActive(false);
        backTab.SetActive(true);
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UpgradeTutorialMessage());
    }

    public void OnClickBack()
    {
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new BackTutorialMessage());
    }
}
