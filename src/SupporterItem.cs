/*
 * Shows one supporter as a tile in a shared toggle group. Turning the tile on hands its
 * SupporterData to the view's callback. UpdateStatus shows a gray material and a lock icon while
 * UpgradeIndex is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SupporterItem : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Toggle _toggle;
    [SerializeField] private Material _grayScale;
    [SerializeField] private GameObject _lock;
    private SupporterData _supporterData;

    public void SetData(SupporterData supporterData, SupporterView.SupporterItemDelegate buttonAction, ToggleGroup canonToggleGroup, bool isFirst)
    {
        _supporterData = supporterData;
        UpdateStatus();
        _image.sprite = _supporterData.presentImage;
        _toggle.group = canonToggleGroup;
        _toggle.isOn = isFirst;
        _toggle.onValueChanged.AddListener((bool isON) =>
        {
            // Only the on transition calls back, so tiles that the group turns off stay silent.
            if (buttonAction != null && isON)
            {
                buttonAction(_supporterData);
            }
        });
        // The listener was added after isOn was set, so the first tile fires it itself to load the
        // view.
        if (isFirst)
        {
            _toggle.onValueChanged.Invoke(isFirst);
        }
    }

    public bool IsON
    {
        get { return _toggle.isOn; }
    }

    public Material CurrentMaterial
    {
        get { return _image.material; }
    }

    public void UpdateStatus()
    {
        _image.sprite = _supporterData.presentImage;
        if (_supporterData.UpgradeIndex == 0)
        {
            _image.material = _grayScale;
            _lock.SetActive(true);
        }
        else
        {
            _image.material = null;
            _lock.SetActive(false);
        }
    }
}
