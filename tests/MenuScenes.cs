/*
 * Builds the MainMenu, Loading and Category scenes from code for the tests. Each builder creates
 * nodes, adds components, fills their members with Set or by direct assignment, and activates the
 * root last. Register makes the first two openable by name through EngineHost.SceneBuilders.
 * Category is called directly, with entries from Monster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// What the MainMenu, Loading and Category scene files hold, built through the stand-in.
/// </summary>
public static class MenuScenes
{
    /// <summary>
    /// Number of map flags that MainMenu creates.
    /// </summary>
    public const int Flags = 5;

    public static void Register()
    {
        EngineHost.SceneBuilders["MainMenu"] = () => MainMenu();
        EngineHost.SceneBuilders["Loading"] = () => Loading();
    }

    /// <summary>The map: camera, menu, map with five flags and its canvas, star text.</summary>
    public static MainMenuController MainMenu()
    {
        // Tagged MainCamera so that Camera.main finds it. It also carries the MapAberration that
        // the menu receives.
        var camera = Make.Node("Main Camera", null, typeof(Camera), typeof(MapAberration));
        camera.tag = "MainCamera";
        camera.Activate();

        var canvas = Make.Node("Canvas", null, typeof(CanvasScaler));
        var scaler = canvas.GetComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(800, 480);
        var map = Make.Child<MapController>(canvas.transform, "Map");
        ((RectTransform)map.transform).sizeDelta = new Vector2(2000, 1000);
        map.Set("scaler", scaler).Set("canvas", (RectTransform)canvas.transform);
        map.offsetX = map.offsetY = 50;
        map.time = 0.3f;

        var flags = new List<FlagButton>();
        for (var i = 0; i < Flags; i++)
        {
            var flag = Make.Child<FlagButton>(map.transform, "Flag");
            // Flags step 300 right and 100 up from (-600, -200), so the fifth sits at (600, 200).
            flag.transform.localPosition = new Vector3(-600 + 300 * i, -200 + 100 * i);
            var panel = Make.Node("Stars", flag.transform);
            var stars = new[] { Make.Child<Image>(panel.transform, "S1"), Make.Child<Image>(panel.transform, "S2"), Make.Child<Image>(panel.transform, "S3") };
            // Each flag gets a button, an image, a star panel and its three star images.
            flag.Set("button", flag.gameObject.AddComponent<Button>()).Set("image", flag.gameObject.AddComponent<Image>())
                .Set("starImage", stars).Set("starPanel", panel);
            flags.Add(flag);
        }
        var hint = Make.Child<Image>(canvas.transform, "Hint");
        hint.gameObject.SetActive(false);
        // The map's script runs before LevelController's, which focuses the map on a flag.
        Make.Child<LevelController>(canvas.transform, "Levels").Set("currentFlagSprite", new Sprite { name = "CurrentFlag" })
            .Set("hintImage", hint).Set("levelButtonList", flags).Set("map", map).Set("startSprite", new Sprite { name = "Start" });
        var menu = canvas.AddComponent<MainMenuController>()
            .Set("starText", Make.Child<Text>(canvas.transform, "StarText"))
            .Set("aberration", camera.GetComponent<MapAberration>())
            .Set("mainTheme", Resources.Load<AudioClip>("Sounds/MainTheme"));
        canvas.Activate();
        return menu;
    }

    public static LoadingScene Loading()
    {
        var canvas = Make.Node("Canvas", null);
        var loading = canvas.AddComponent<LoadingScene>();
        loading.loadingText = Make.Child<Text>(canvas.transform, "Tip");
        loading.fadeOverlay = Make.Child<Image>(canvas.transform, "Fade");
        loading.fadeOverlay.material = new Material();
        canvas.Activate();
        return loading;
    }

    /// <summary>The catalogue: six cells a page and the detail panel.</summary>
    public static CategoryView Category(params MonsterData[] monsters)
    {
        // Only CategoryController is added, while the view and model are read from the same root.
        // The controller, view, model and the cells are then linked to one another.
        var root = Make.Node("Category", null, typeof(CategoryController));
        var view = root.GetComponent<CategoryView>();
        root.GetComponent<CategoryController>().Set("view", view);
        root.GetComponent<CategoryModel>().monsterModelList.AddRange(monsters);
        var cells = new List<CategoryCellItem>();
        for (var i = 0; i < 6; i++)
        {
            // Six cells per page, each with an image and a child button.
            var cell = Make.Child<CategoryCellItem>(root.transform, "Cell" + i);
            cell.Set("cellImage", cell.gameObject.AddComponent<Image>()).Set("cellButton", Make.Child<Button>(cell.transform, "Button"));
            cells.Add(cell);
        }
        view.Set("model", root.GetComponent<CategoryModel>()).Set("cellList", cells)
            .Set("nextPageButton", Make.Child<Button>(root.transform, "Next")).Set("previousPageButton", Make.Child<Button>(root.transform, "Previous"))
            .Set("monsterImage", Make.Child<Image>(root.transform, "Monster"));
        // Each detail Text is a child named after the member it fills.
        foreach (var text in new[] { "monsterNameText", "decriptionText", "healthText", "attackText", "armorText", "resistText", "speedText", "bossText" })
        {
            view.Set(text, Make.Child<Text>(root.transform, text));
        }
        view.Set("StatPanel", Make.Node("StatPanel", root.transform));
        root.Activate();
        return view;
    }

    public static MonsterData Monster(string name, bool boss = false)
    {
        var data = ScriptableObject.CreateInstance<MonsterData>();
        data.dataName = name;
        // health holds text, the name plus " health", and the icon is a sprite named after the
        // monster.
        data.health = name + " health";
        data.isBoss = boss;
        data.iconImage = new Sprite { name = name };
        return data;
    }
}
