/*
 * Builds one CanonItem for each CanonData and shows the selected cannon in a detail panel. A
 * tile's selection reaches ShowCanonData, which stores the data in _canonData and calls
 * UpdateView. The first tile selects itself during SetData, so _canonData is set before any later
 * UpdateView call. UpdateView refreshes every tile's lock state, fades the preview image out and
 * back in through a shader float, and fills in the stat texts. The upgrade button raises an
 * UnlockAndUpgradeCanonMessage through the MessageRouter.
 */
using System.Collections.Generic;
using DG.Tweening;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class CanonView : MonoBehaviour
{
    /// <summary>
    /// Every preview tween is tagged with this id, so DOTween.Kill can stop them as a group.
    /// </summary>
    private const string ID = "CANON_VIEW";
    [SerializeField] protected Transform canonContainer;
    [SerializeField] protected CanonItem canonItemPrefab;
    [SerializeField] protected ToggleGroup canonToggleGroup;
    [SerializeField] protected Image previewImage;
    [SerializeField] protected Text costText;
    [SerializeField] protected Text upgradeCostText;
    [SerializeField] protected Text canonNameText;
    [SerializeField] protected Text capacityText;
    [SerializeField] protected Text damageText;
    [SerializeField] protected Text aoeText;
    [SerializeField] protected Text critText;
    [SerializeField] protected GameObject unlockPanel;
    [SerializeField] protected GameObject upgradePanel;
    [SerializeField] protected GameObject levelPanel;
    private CanonData _canonData;
    private Material _material;
    [SerializeField] private List<Image> goldLineList = new List<Image>();
    [SerializeField] private float _animateDuration = 0.5f;

    private List<CanonItem> canonItemList = new List<CanonItem>();

    public void SetData(List<CanonData> canonModelList)
    {
        bool isFirst = true;
        foreach (var canonData in canonModelList)
        {
            var canonItem = Instantiate(canonItemPrefab);
            canonItem.transform.SetParent(canonContainer, false);
            canonItem.transform.name = canonData.dataName;
            canonItem.SetData(canonData, ShowCanonData, canonToggleGroup, isFirst);
            isFirst = false;
            canonItemList.Add(canonItem);
        }
    }

    /// <summary>
    /// This reference comparison ignores a reselection of the data already shown.
    /// </summary>
    protected void ShowCanonData(CanonData data)
    {
        if (_canonData != data)
        {
            _canonData = data;
            UpdateView();
        }
    }

    public void UpdateView()
    {
        UpdateTabs();
        var stat = _canonData.CurrentStatData;
        float grayScaleValue = 0;
        // No current stats means the cannon is still locked, so the view shows the unlock panel,
        // the first level's stats and full grayscale instead.
        if (stat == null)
        {
            ToggleUnlockPanel(true);
            stat = _canonData.UpgradeStatData;
            grayScaleValue = 1;
        }
        else
        {
            ToggleUnlockPanel(false);
            grayScaleValue = 0f;
        }

        // Killing earlier tweens under ID first, without completing them, keeps an earlier
        // selection's fade from running against this one.
        DOTween.Kill(ID);
        // The fade below starts from 0, so any value a killed tween left behind is reset to 0 at
        // once.
        previewImage.material.SetFloat("_Value2", 0f);
        // Fades up to 0.9 and swaps the sprite and grayscale while the image is mostly hidden,
        // then fades back. At the default of 0.5 s, each half takes 0.5 s.
        DoVanishAnimate(0f, 0.9f, _animateDuration).OnComplete(() =>
        {
            previewImage.material.SetFloat("_Value1", grayScaleValue);
            previewImage.sprite = _canonData.presentImage;
            previewImage.SetNativeSize();
            DoVanishAnimate(0.9f, 0, _animateDuration);
        });

        costText.text = stat.goldCost.ToString();

        if (_canonData.CurrentStatData == null)
        {
            levelPanel.SetActive(false);
        }
        else
        {
            levelPanel.SetActive(true);
            for (int i = 0; i < goldLineList.Count; i++)
            {
                if (i < _canonData.UpgradeIndex - 1)
                {
                    goldLineList[i].gameObject.SetActive(true);
                }
                else
                {
                    goldLineList[i].gameObject.SetActive(false);
                }
            }
        }

        canonNameText.text = _canonData.dataName;
        // A negative capacity is shown as no limit.
        capacityText.text = stat.cap < 0 ? "Unlimited" : stat.cap.ToString();
        damageText.text = string.Format("{0} ~ {1}", stat.minDamage, stat.maxDamage);
        aoeText.text = stat.aoeRange.ToString();
        critText.text = stat.critRate.ToString();
        // From here on, stat holds the next level's stats. Null means no level is left to buy.
        stat = _canonData.UpgradeStatData;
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
        if (_canonData.UpgradeStatData == null)
        {
            return;
        }

        DoVanishAnimate(0f, 0.9f, _animateDuration).OnComplete(() =>
        {
            DoVanishAnimate(0.9f, 0, _animateDuration);
        });
        // The view changes no data itself, and its texts change only when UpdateView runs again.
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UnlockAndUpgradeCanonMessage
        {
            CanonData = _canonData
        });
    }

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
        foreach (var canonItem in canonItemList)
        {
            canonItem.UpdateStatus();
        }
    }

    #region Animate

    private Tweener DoVanishAnimate(float beginValue, float endValue, float duration)
    {
        return DOTween.To(() => beginValue, x =>
            {
                beginValue = x;
                previewImage.material.SetFloat("_Value2", beginValue);
            }, endValue, duration)
            .SetId(ID);
    }

    #endregion


    /// <summary>
    /// Signature of the selection callback that each CanonItem receives.
    /// </summary>
    public delegate void CanonItemDelegate(CanonData data);
}
