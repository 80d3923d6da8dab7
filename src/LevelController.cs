/*
 * Lays out the level flags on the map from the save and animates the current flag. Start calls
 * PlaceFlag, which loads the save into _save, sets each flag's stars, marks and focuses the
 * current level, hides later levels and raises an UpdateStarMessage. DoFlagAnimation then reads
 * _save to drop the current flag and pulse a hint. The static helpers read and write the save
 * under one key.
 */
using System.Collections.Generic;
using DG.Tweening;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
    private const string SAVE_PATH = "KASave";
    [SerializeField] private Sprite currentFlagSprite;
    [SerializeField] private Image hintImage;
    [SerializeField] private List<FlagButton> levelButtonList = new List<FlagButton>();
    [SerializeField] private MapController map;
    [SerializeField] private Sprite startSprite;

    private MapSaveGame _save;


    // Use this for initialization
    private void Start()
    {
        PlaceFlag();
        DoFlagAnimation();
    }

    /// <summary>
    /// Spawn flag on the map and set when the player has ever played
    /// </summary>
    private void PlaceFlag()
    {
        // LoadGame never returns null. With no save, play starts at level 0 with no stars.
        _save = LoadGame();

        var star = 0;
        var totalStar = 0;
        for (var i = 0; i < levelButtonList.Count; i++)
        {
            levelButtonList[i].name = "flag " + i;
            // A level with no stored entry counts as 0 stars.
            star = _save.StarDictionary.TryGetValue(i, out star) ? star : 0;
            totalStar += star;
            levelButtonList[i].SetInfo(i, star);
            if (i < _save.CurrentLevel)
            {
                continue;
            }

            // Earlier levels keep their normal flag. The current level gets the current sprite, no
            // star panel and the map's focus. Later levels are hidden.
            if (i == _save.CurrentLevel)
            {
                levelButtonList[i].SetSprite(currentFlagSprite);
                levelButtonList[i].ToggleStarPanel(false);
                map.FocusOnPosition(levelButtonList[i].transform);
            }
            else
            {
                levelButtonList[i].gameObject.SetActive(false);
            }
        }

        // Each flag is worth three stars, so 10 flags give a total of 30.
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UpdateStarMessage
            {
                Star = totalStar,
                TotalStar = levelButtonList.Count * 3
            }
        );
    }

    #region Animate

    private void DoFlagAnimation()
    {
        // With a save, the hint pulses for 5 one-second loops and then hides. Without one, -1
        // makes it loop forever.
        var loops = CheckSaveGame() ? 5 : -1;
        var currentPos = levelButtonList[_save.CurrentLevel].transform.localPosition;
        // CurrentLevel must index a flag. The flag starts 400 units above its place and bounces
        // down after 1.5 s.
        levelButtonList[_save.CurrentLevel].transform.localPosition += new Vector3(0, 400f);
        levelButtonList[_save.CurrentLevel].transform.DOLocalMove(currentPos, 0.5f)
            .SetDelay(1.5f)
            .SetEase(Ease.OutBounce)
            .OnComplete(() =>
            {
                if (!CheckSaveGame())
                {
                    hintImage.sprite = startSprite;
                }

                hintImage.gameObject.SetActive(true);
                hintImage.transform.localPosition = currentPos + new Vector3(11f, 53f);
                DOTween.Sequence()
                    .Append(hintImage.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.5f))
                    .Append(hintImage.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f))
                    .SetLoops(loops)
                    .OnComplete(() => { hintImage.gameObject.SetActive(false); });
            });
    }

    #endregion

    #region SaveSystem

    public static MapSaveGame LoadGame()
    {
        // A loaded object of any other type also yields null here and counts as no save.
        var save = SaveGameSystem.LoadGame(SAVE_PATH) as MapSaveGame;
        if (save == null)
        {
            save = new MapSaveGame();
            save.StarDictionary = new Dictionary<int, int>();
            save.CurrentLevel = 0;
        }

        return save;
    }

    public static void SaveGame(MapSaveGame save)
    {
        SaveGameSystem.SaveGame(save, SAVE_PATH);
    }

    public static bool CheckSaveGame()
    {
        var save = SaveGameSystem.LoadGame(SAVE_PATH) as MapSaveGame;
        if (save == null)
        {
            return false;
        }

        return true;
    }

    #endregion
}
