/*
 * Shows one monster's icon in a grid cell and, on click, broadcasts an UpdateCategoryDetailMessage
 * through the resolved MessageRouter so a listener can display that monster's details.
 */
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class CategoryCellItem : MonoBehaviour {

    [SerializeField]
    private Image cellImage;
    [SerializeField]
    private Button cellButton;

    private MonsterData _data;

    public void SetData(MonsterData data)
    {
        // Redraws only when a different reference is assigned. A null entry hides the button and
        // clears the sprite.
        if (data != _data)
        {
            _data = data;
            UpdateView();
        }
    }

    public void UpdateView()
    {
        if (_data == null)
        {
            cellButton.gameObject.SetActive(false);
            cellImage.sprite = null;
        }
        else
        {
            cellButton.gameObject.SetActive(true);
            cellImage.sprite = _data.iconImage;
        }
    }

    public void OnClickCellButton()
    {
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UpdateCategoryDetailMessage() { MonsterData = _data });
    }
}
