/*
 * Pages the model's monster list across a fixed set of cells and shows one monster in a detail
 * panel. Each page holds cellList.Count entries, so page p covers indices p*Count to
 * p*Count+Count-1. TryGetMonsterData turns an out-of-range index into null, which empties a cell
 * or disables the next-page button. Start shows the first monster and then fills page 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(CategoryModel))]
public class CategoryView : BaseUIMenuScene {

    [SerializeField]
    private CategoryModel model;

    [SerializeField]
    private List<CategoryCellItem> cellList = new List<CategoryCellItem>();

    [SerializeField]
    private Button nextPageButton;
    [SerializeField]
    private Button previousPageButton;

    [SerializeField]
    private Image monsterImage;
    [SerializeField]
    private Text monsterNameText;
    [SerializeField]
    private Text decriptionText;
    [SerializeField]
    private Text healthText;
    [SerializeField]
    private Text attackText;
    [SerializeField]
    private Text armorText;
    [SerializeField]
    private Text resistText;
    [SerializeField]
    private Text speedText;
    [SerializeField]
    private Text bossText;
    [SerializeField]
    private GameObject StatPanel;

    private int currentPage = 0;

    protected void Start()
    {
        ShowDetailMonster(TryGetMonsterData(0));
        UpdateView();
    }

    public void UpdateView()
    {
        for (int i = 0; i < cellList.Count; i++)
        {
            // With 6 cells on page 2, cell i receives index 12+i.
            cellList[i].SetData(TryGetMonsterData(i + cellList.Count * currentPage));
        }

        if(currentPage < 1)
        {
            previousPageButton.interactable = false;
        }
        else
        {
            previousPageButton.interactable = true;
        }

        // Next is enabled only if the first index of the following page exists. With 6 cells, page
        // 1 and 10 monsters, index 12 is out of range, so the button is disabled.
        if(TryGetMonsterData((currentPage+1)* cellList.Count) == null)
        {
            nextPageButton.interactable = false;
        }
        else
        {
            nextPageButton.interactable = true;
        }
       
    }

    public void ShowDetailMonster(MonsterData data)
    {
        monsterImage.sprite = data.presentImage;
        monsterImage.SetNativeSize();
        monsterNameText.text = data.dataName;
        bossText.gameObject.SetActive(data.isBoss);
        StatPanel.SetActive(!data.isBoss);
        decriptionText.text = data.decription;
        // Stat texts are written only for non-bosses. For a boss the stat panel is hidden instead,
        // so the old values remain but are not shown.
        if(!data.isBoss)
        {
            healthText.text = data.health;
            attackText.text = data.attack;
            armorText.text = data.armor;
            resistText.text = data.resist;
            speedText.text = data.speed;
        }
    }

    public override void OnClickBackButton()
    {
        // A negative stored level returns to the main menu. Otherwise the level picks a scene by
        // band: 0–14 MainGame, 15–24 Desert, 25–38 Hell, above 38 Forest. For example, level 20
        // loads MainGame_Desert.
        if (UpgradeShopController.currentLevel >= 0)
        {
            GameManager.Level = UpgradeShopController.currentLevel;
            if (GameManager.Level <= 14)
            {
                LoadingScene.LoadScene("MainGame");
            }
            else if (GameManager.Level > 14 && GameManager.Level <= 24)
            {
                LoadingScene.LoadScene("MainGame_Desert");
            }
            else if (GameManager.Level > 24 && GameManager.Level <= 38)
            {
                LoadingScene.LoadScene("MainGame_Hell");
            }
            else
            {
                LoadingScene.LoadScene("MainGame_Forest");
            }
        }
        else
        {
            // The main menu is loaded directly behind the waiting overlay rather than through
            // LoadingScene.
            Context.Waiting.ShowWaiting();
            SceneManager.LoadSceneAsync("MainMenu");
        }
    }

    public void OnClickNextPageButton()
    {
        // There is no bounds check here. Paging stays in range only through the interactable state
        // that UpdateView sets on both buttons.
        currentPage++;
        UpdateView();
    }

    public void OnClickPreviousPageButton()
    {
        currentPage--;
        UpdateView();
    }

    protected MonsterData TryGetMonsterData(int index)
    {
        if(index > -1 && index < model.monsterModelList.Count)
        {
            return model.monsterModelList[index];
        }
        else
        {
            return null;
        }
    }
}
