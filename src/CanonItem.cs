/*
 * Shows one cannon as a tile in a shared toggle group. Turning the tile on passes its CanonData to
 * the view's callback. UpdateStatus shows a gray material and a lock icon while the cannon's
 * UpgradeIndex is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanonItem : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Toggle _toggle;
    [SerializeField] private Material _grayScale;
    [SerializeField] private GameObject _lock;
    private CanonData _canonData;

    public void SetData(CanonData canonData, CanonView.CanonItemDelegate buttonAction, ToggleGroup canonToggleGroup, bool isFirst)
    {
        _canonData = canonData;
        UpdateStatus();
        _image.sprite = _canonData.presentImage;
        _toggle.group = canonToggleGroup;
        _toggle.isOn = isFirst;
        _toggle.onValueChanged.AddListener((bool isON) =>
        {
            // Only the on transition calls back, so a tile that the group switches off raises
            // nothing.
            if (buttonAction != null && isON)
            {
                buttonAction(_canonData);
            }
        });
        // isOn was set before the listener was added, so the first tile invokes the listener
        // itself to select its data.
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
        _image.sprite = _canonData.presentImage;
        // UpgradeIndex 0 marks a locked cannon. Setting the material to null returns the image to
        // the default UI material.
        if (_canonData.UpgradeIndex == 0)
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
