/*
 * Represents one level button on a map. SetInfo stores the level and shows as many star images as
 * stars earned. SetSprite swaps the artwork at native size. A click raises a LoadLevelMessage
 * carrying the stored level.
 */
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class FlagButton : MonoBehaviour {

    [SerializeField]
    private Button button;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Image[] starImage;
    [SerializeField]
    private GameObject starPanel;

    private int _level;

    public void SetInfo(int level, int star)
    {
        _level = level;
        for (int i = 0; i < starImage.Length; i++)
        {
            // A star count of zero or less hides every star. A count above the array length shows
            // them all.
            if (i < star)
            {
                starImage[i].gameObject.SetActive(true);
            }
            else
            {
                starImage[i].gameObject.SetActive(false);
            }    
        }
    }

    public void ToggleStarPanel(bool toggle)
    {
        starPanel.SetActive(toggle);
    }

    public void SetSprite(Sprite sprite)
    {
        image.sprite = sprite;
        image.SetNativeSize();
    }

    public void OnClickButton()
    {
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new LoadLevelMessage() { Level = _level });
    }

  
}
