/*
 * Builds one SupporterItem for each SupporterData and shows the selected supporter in a detail
 * panel. A tile's selection reaches ShowSupporterData, which stores it in _supporterData and calls
 * UpdateView. The first tile selects itself inside SetData. UpdateView refreshes all tile lock
 * states, swaps the preview's sprite and material behind a white fade, and fills in the texts. The
 * new sprite and material are loaded by the supporter's name. The upgrade button raises an
 * UnlockAndUpgradeSupporterMessage.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class SupporterView : MonoBehaviour
{
    /// <summary>
    /// A tag shared by all preview tweens, so DOTween.Kill(ID) stops them together.
    /// </summary>
    private const string ID = "SUPPORTER_VIEW";
    [SerializeField] protected Transform supporterContainer;
    [SerializeField] protected SupporterItem supporterItemPrefab;
    [SerializeField] protected ToggleGroup supporterToggleGroup;
    [SerializeField] protected Image previewImage;
    [SerializeField] protected Text statText;
    [SerializeField] protected Text costText;
    [SerializeField] protected Text upgradeCostText;
    [SerializeField] protected Text supportNameText;
    [SerializeField] protected GameObject unlockPanel;
    [SerializeField] protected GameObject upgradePanel;
    [SerializeField] protected GameObject levelPanel;
    private SupporterData _supporterData;
    private Material _material;
    [SerializeField] private List<Image> goldLineList = new List<Image>();
    [SerializeField] private float _animateDuration = 0.3f;

    private List<SupporterItem> supporterItemList = new List<SupporterItem>();

    public void SetData(List<SupporterData> supporterModelList)
    {
        bool isFirst = true;
        foreach (var supporterData in supporterModelList)
        {
            var supporterItem = Instantiate(supporterItemPrefab);
            supporterItem.transform.SetParent(supporterContainer, false);
            supporterItem.transform.name = supporterData.dataName;
            supporterItem.SetData(supporterData, ShowSupporterData, supporterToggleGroup, isFirst);
            isFirst = false;
            supporterItemList.Add(supporterItem);
        }
    }

    protected void ShowSupporterData(SupporterData data)
    {
        if (data != _supporterData)
        {
            _supporterData = data;
            UpdateView();
        }
    }

    public void UpdateView()
    {
        UpdateTabs();
        var stringBuilder = new StringBuilder();
        float grayScaleValue = 0;
        var stat = _supporterData.CurrentStatData;
        // No current stats marks a locked supporter. The unlock panel and the first level's cost
        // appear, and the preview turns fully gray.
        if (stat == null)
        {
            ToggleUnlockPanel(true);
            stat = _supporterData.UpgradeStatData;
            grayScaleValue = 1;
        }
        else
        {
            ToggleUnlockPanel(false);
            grayScaleValue = 0;
        }

        // Killing earlier tweens under ID first, without completing them, keeps an earlier
        // selection's fade from running against this one.
        DOTween.Kill(ID);
        // Fades white up to 0.7 and back, 0.3 s each half by default. The swap happens at the
        // peak.
        DoVanishAnimate(0f, 0.7f, _animateDuration).OnComplete(() =>
        {
            // The sprite and material share the path ModelData/Supporter/Effect/<dataName> under
            // Resources, so both must exist there. The material is replaced for each supporter.
            previewImage.sprite = Resources.Load<Sprite>("ModelData/Supporter/Effect/" + _supporterData.dataName);
            previewImage.material = Resources.Load<Material>("ModelData/Supporter/Effect/" + _supporterData.dataName);

            previewImage.material.SetFloat("_EffectAmount", grayScaleValue);
            // DoVanishAnimate writes to previewImage.material on each step, so this fade-back
            // drives the newly loaded material.
            DoVanishAnimate(0.7f, 0, _animateDuration);
        });

        costText.text = stat.goldCost.ToString();

        if (_supporterData.CurrentStatData == null)
        {
            levelPanel.SetActive(false);
        }
        else
        {
            levelPanel.SetActive(true);
            for (int i = 0; i < goldLineList.Count; i++)
            {
                if (i < _supporterData.UpgradeIndex - 1)
                {
                    goldLineList[i].gameObject.SetActive(true);
                }
                else
                {
                    goldLineList[i].gameObject.SetActive(false);
                }
            }
        }

        supportNameText.text = _supporterData.dataName;
        // The stat text is just the supporter's description.
        stringBuilder.Remove(0, stringBuilder.Length);
        stringBuilder.Append(_supporterData.decription);
        statText.text = stringBuilder.ToString();

        // Holds the next level's stats. Null means nothing is left to buy, so the text shows
        // Maxed!.
        stat = _supporterData.UpgradeStatData;
        if (stat == null)
        {
            upgradeCostText.text = "Maxed!";
        }
        else
        {
            upgradeCostText.text = stat.goldCost.ToString();
        }
    }

    public void OnClickUnlockAndUpgradeButton()
    {
        // The message is sent whatever the upgrade state, and this view shows no change until
        // UpdateView runs again.
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UnlockAndUpgradeSupporterMessage
        {
            SupporterData = _supporterData
        });
    }

    /// <summary>
    /// Exactly one of the unlock and upgrade panels is shown.
    /// </summary>
    private void ToggleUnlockPanel(bool isUnlock)
    {
        if (isUnlock)
        {
            unlockPanel.SetActive(true);
            upgradePanel.SetActive(false);
        }
        else
        {
            unlockPanel.SetActive(false);
            upgradePanel.SetActive(true);
        }
    }

    private void UpdateTabs()
    {
        foreach (var supporterItem in supporterItemList)
        {
            supporterItem.UpdateStatus();
        }
    }

    #region Animate

    private Tweener DoVanishAnimate(float beginValue, float endValue, float duration)
    {
        return DOTween.To(() => beginValue, x =>
            {
                beginValue = x;
                previewImage.material.SetFloat("_WhiteAmount", beginValue);
            }, endValue, duration)
            .SetId(ID);
    }

    #endregion


    /// <summary>
    /// Signature of the selection callback handed to each SupporterItem.
    /// </summary>
    public delegate void SupporterItemDelegate(SupporterData data);
}
