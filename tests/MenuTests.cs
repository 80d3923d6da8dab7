/*
 * Drives the menu scenes through the test engine host: the Start scene's settings, social and
 * in-app boxes, the back key, the level map with its flags, drag and pinch, flag clicks, the shop
 * and catalogue buttons, and the Loading scene. OpenMenu and FlagList are the shared helpers:
 * OpenMenu can store a MapSaveGame before the scenes are registered and Play is clicked, and
 * FlagList reads the map's flags in sibling order. Time moves only through EngineHost.Step, which
 * counts frames, and EngineHost.Run, which counts seconds, so each assertion follows a chosen
 * amount of simulated time. Statics such as BaseBox.currentBaseBox,
 * UpgradeShopController.currentLevel and LoadingScene.sceneToLoad outlive a scene, which is why
 * some tests set them back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>From the Start scene through Play to the map, as a player gets there.</summary>
    private static MainMenuController OpenMenu(MapSaveGame save = null)
    {
        // The save is written before Play is clicked, so the map opened three frames later is
        // built from this progress; with no save nothing is written here.
        if (save != null) LevelController.SaveGame(save);
        MenuScenes.Register();
        OpenStart().OnClickPlayButton();
        // Three frames carry the Play click through the scene change, and the find below relies on
        // that count.
        EngineHost.Step(3);
        return Object.FindObjectOfType<MainMenuController>();
    }

    /// <summary>
    /// Only direct children of the map are read, in sibling order, so flags[2] is the third flag;
    /// children without a FlagButton are dropped.
    /// </summary>
    private static FlagButton[] FlagList() => Object.FindObjectOfType<MapController>().transform.Cast<Transform>()
        .Select(t => t.GetComponent<FlagButton>()).Where(f => f != null).ToArray();

    [Fact]
    public void SettingsBoxStartsAtTheVolumesAndSetsThem()
    {
        var start = OpenStart();
        // The volume is set before the box opens so the slider's starting value can be checked
        // against it.
        MusicManager.instance.MusicVolume = -10;
        // Passing false opens nothing, as the null check shows; only true opens the box.
        start.OnClickSettingBox(false);
        Assert.Null(Object.FindObjectOfType<MapSettingBox>());

        start.OnClickSettingBox(true);
        EngineHost.Step();
        var box = Object.FindObjectOfType<MapSettingBox>();
        // GetComponentInChildren returns the first slider under the box, which the test expects to
        // be the music one.
        Assert.Equal(-10, box.GetComponentInChildren<Slider>().value);
        Assert.Same(box, BaseBox.currentBaseBox);

        // The music slider's -25 reads back from MusicVolume as -80, so that value is changed
        // before it is stored, while the sound slider's -5 is stored as it is.
        box.transform.Find("Music").GetComponent<Slider>().value = -25;
        box.transform.Find("Sound").GetComponent<Slider>().value = -5;
        Assert.Equal(-80, MusicManager.instance.MusicVolume);
        Assert.Equal(-5, MusicManager.instance.SoundVolume);

        // Closing also clears BaseBox.currentBaseBox, which the back key uses to find the box on
        // top.
        box.OnClickCloseButton();
        EngineHost.Step();
        Assert.Null(Object.FindObjectOfType<MapSettingBox>());
        Assert.Null(BaseBox.currentBaseBox);

        // The main menu opens the same box with no argument.
        OpenMenu().OnClickSettingBox();
        EngineHost.Step();
        Assert.NotNull(Object.FindObjectOfType<MapSettingBox>());
    }

    [Fact]
    public void AchievementAndLeaderboardButtonsOpenTheScreens()
    {
        var start = OpenStart();
        // The same false gate applies to these buttons, so nothing reaches Social.ScreensShown.
        start.OnClickAchivement(false);
        start.OnClickLeaderboard(false);
        Assert.Empty(Social.ScreensShown);

        start.OnClickAchivement(true);
        start.OnClickLeaderboard(true);
        // ScreensShown keeps the order of the calls.
        Assert.Equal(new[] { "Achievements", "Leaderboard" }, Social.ScreensShown);
    }

    [Fact]
    public void BackKeyClosesTheBoxFirstThenRunsTheScenesBackAction()
    {
        var start = OpenStart();
        start.OnClickSettingBox(true);
        // The in-app box now sits over the open settings box.
        start.OnClickBuyInApp();
        // The first Escape closes only the top in-app box; the settings box stays current.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(Context.InappBox.gameObject.activeSelf);
        Assert.Same(Object.FindObjectOfType<MapSettingBox>(), BaseBox.currentBaseBox);
        // The second Escape closes the settings box, and two frames are needed before it is gone.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step(2);
        Assert.Null(Object.FindObjectOfType<MapSettingBox>());

        // With no box left, Escape runs the Start scene's own back action, which shows the quit
        // confirm.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        var confirm = Context.Confirm;
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal("Do you want to quit?", confirm.transform.Find("Message").GetComponent<Text>().text);

        confirm.transform.Find("No").GetComponent<Button>().onClick.Invoke();
        Assert.False(confirm.gameObject.activeSelf);
        Assert.False(EngineHost.QuitRequested);

        // The first of these presses shows the confirm again and the second hides it, so no quit
        // is asked for.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.False(confirm.gameObject.activeSelf);
        Assert.False(EngineHost.QuitRequested);

        // Only the Yes button of the confirm sets QuitRequested.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        confirm.transform.Find("Yes").GetComponent<Button>().onClick.Invoke();
        Assert.True(EngineHost.QuitRequested);

        // On the main menu the back action returns to Start instead, after three frames of scene
        // change.
        OpenMenu();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step(3);
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void InAppBoxTestButtonsAndNotEnoughGold()
    {
        var start = OpenStart();
        start.OnClickBuyInApp();
        Assert.True(Context.InappBox.gameObject.activeSelf);
        Assert.False(Context.Waiting.gameObject.activeSelf);
        Context.InappBox.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.False(Context.InappBox.gameObject.activeSelf);

        // The Test component's two handlers open the in-app box and the waiting overlay.
        var test = new GameObject("Test").AddComponent<Test>();
        test.Onclick();
        Assert.True(Context.InappBox.gameObject.activeSelf);
        test.Onclick2();
        Assert.True(Context.Waiting.gameObject.activeSelf);

        // The confirm doubles as an alert: Yes is relabelled OK and No is hidden.
        start.ShowNotEnoughGold();
        var confirm = Context.Confirm;
        Assert.Equal("You don't have enough gold!", confirm.transform.Find("Message").GetComponent<Text>().text);
        Assert.Equal("OK", confirm.transform.Find("Yes/Text").GetComponent<Text>().text);
        Assert.False(confirm.transform.Find("No").gameObject.activeSelf);
        confirm.transform.Find("Yes").GetComponent<Button>().onClick.Invoke();
        Assert.False(confirm.gameObject.activeSelf);
    }

    [Fact]
    public void FirstScreenPlayLoadsSelectLevel()
    {
        // One frame after Play on the first screen, SelectLevel is active.
        new GameObject("First").AddComponent<FirstScreenController>().OnClickPlay();
        EngineHost.Step();
        Assert.Equal("SelectLevel", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MapShowsSavedProgress()
    {
        // Current level 2 with 3 stars on level 0 and 2 on level 1: flags 0 and 1 show those
        // counts and flag 2 is the current one.
        OpenMenu(new MapSaveGame { CurrentLevel = 2, StarDictionary = new Dictionary<int, int> { [0] = 3, [1] = 2 } });
        var flags = FlagList();
        var stars = flags.Select(f => f.transform.Find("Stars").Cast<Transform>().Count(s => s.gameObject.activeSelf)).ToArray();
        Assert.Equal(new[] { 3, 2, 0 }, stars.Take(3));
        // The current flag's stars are hidden and it takes the CurrentFlag sprite.
        Assert.True(flags[1].transform.Find("Stars").gameObject.activeSelf);
        Assert.False(flags[2].transform.Find("Stars").gameObject.activeSelf);
        Assert.Equal("CurrentFlag", flags[2].GetComponent<Image>().sprite.name);
        // Flags up to and including the current one are active: three of five here.
        Assert.Equal(new[] { true, true, true, false, false }, flags.Select(f => f.gameObject.activeSelf));
        // 5 is the 3 plus 2 stars earned; 15 is five flags of three stars each.
        Assert.Equal("5/15", GameObject.Find("StarText").GetComponent<Text>().text);
        // The current flag starts 400 above its place, drops to 0 within 2.1 seconds, and the map
        // is moved by its negated position so that flag is centred.
        Assert.Equal(400f, flags[2].transform.localPosition.y);

        EngineHost.Run(2.1f);
        Assert.Equal(0f, flags[2].transform.localPosition.y, 2);
        Assert.Equal(-flags[2].transform.localPosition, Object.FindObjectOfType<MapController>().transform.localPosition);
        // With a save the hint has no sprite and is hidden by 7.3 seconds, 2.1 plus 5.2.
        var hint = Object.FindObjectsOfType<Image>().First(i => i.name == "Hint");
        Assert.True(hint.gameObject.activeSelf);
        Assert.Null(hint.sprite);
        EngineHost.Run(5.2f);
        Assert.False(hint.gameObject.activeSelf);

        // After the last level: every flag passed, and the drop of a flag past the last fails.
        LevelController.SaveGame(new MapSaveGame { CurrentLevel = MenuScenes.Flags, StarDictionary = Enumerable.Range(0, MenuScenes.Flags).ToDictionary(i => i, i => 3) });
        EngineHost.OpenScene("MainMenu");
        EngineHost.Step();
        Assert.IsType<System.ArgumentOutOfRangeException>(Assert.Single(EngineHost.LoggedExceptions));
        EngineHost.LoggedExceptions.Clear();
        // activeInHierarchy also counts the Stars parent, so every star of every flag must really
        // be visible.
        Assert.All(FlagList(), f => Assert.Equal(3, f.transform.Find("Stars").Cast<Transform>().Count(s => s.gameObject.activeInHierarchy)));
        Assert.Equal("15/15", GameObject.Find("StarText").GetComponent<Text>().text);
    }

    [Fact]
    public void WithoutASaveTheHintPulsesForeverWithTheStartSprite()
    {
        OpenMenu();
        // Without a save only the first flag is active.
        Assert.Equal(new[] { true, false, false, false, false }, FlagList().Select(f => f.gameObject.activeSelf));
        EngineHost.Run(12f);
        var hint = GameObject.Find("Hint").GetComponent<Image>();
        // The hint is still shown with the Start sprite at 12 seconds, past the 7.3 at which it
        // hides when there is a save.
        Assert.Equal("Start", hint.sprite.name);
    }

    [Fact]
    public void DragPansWithinBoundsAndPinchZoomsTheCamera()
    {
        OpenMenu();
        // A second of running lets the map's opening move finish before x is read.
        EngineHost.Run(1f);
        var map = Object.FindObjectOfType<MapController>();
        var x = map.transform.localPosition.x;
        map.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(-90, 0) });
        Assert.Equal(x - 60, map.transform.localPosition.x, 1); // 90 of 720 pixels: 60 of a canvas 480 high
        // A delta this large drives the map into its bound.
        var data = new PointerEventData(EventSystem.current) { delta = new Vector2(-2000, 0) };
        map.OnBeginDrag(data);
        map.OnDrag(data);
        // A map 2000 wide in a canvas 480 high on a 16:9 screen: x is held within -573 to 573,
        // and settles 50 inside on release.
        var maxX = 1000 - 480 * 16 / 9f / 2;
        Assert.Equal(-maxX, map.transform.localPosition.x, 1);
        // After release, half a second eases the map 50 back inside the bound.
        map.OnEndDrag(data);
        EngineHost.Run(0.5f);
        Assert.Equal(-maxX + 50, map.transform.localPosition.x, 1);

        var size = Camera.main.orthographicSize;
        // Two touches each moving 50 towards the other make a pinch.
        EngineHost.SetTouches(
            new Touch { position = new Vector2(100, 100), deltaPosition = new Vector2(50, 0) },
            new Touch { position = new Vector2(200, 100), deltaPosition = new Vector2(-50, 0) });
        map.OnDrag(data);
        // The fingers moved 100 closer: the reference height goes from 480 to 580.
        Assert.Equal(580f, GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution.y);
        // The camera's orthographic size scales by the same ratio, 580 / 480.
        Assert.Equal(size * 580f / 480f, Camera.main.orthographicSize, 3);
        // Ten more pinches of 100 would reach 1580; the reference height stops at 900.
        for (var i = 0; i < 10; i++) map.OnDrag(data);
        Assert.Equal(900f, GameObject.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution.y);
    }

    [Fact]
    public void AFlagLoadsItsLevelSceneAfterTheFade()
    {
        // Current level 4 makes flags 0 to 3 active, so flag 3 can be clicked.
        OpenMenu(new MapSaveGame { CurrentLevel = 4, StarDictionary = new Dictionary<int, int>() });
        var flags = FlagList();
        flags[3].OnClickButton();
        // GameManager.Level is set at once on click; the scene changes only after the 0.6 second
        // fade.
        Assert.Equal(3, GameManager.Level);
        EngineHost.Run(0.6f);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Equal("MainGame", LoadingScene.sceneToLoad);

        // The level number picks the scene to load: 20 the desert, 30 hell, 45 the forest; SetInfo
        // gives flag 0 each level in turn.
        foreach (var (level, scene) in new[] { (20, "MainGame_Desert"), (30, "MainGame_Hell"), (45, "MainGame_Forest") })
        {
            OpenMenu();
            var flag = FlagList()[0];
            flag.SetInfo(level, 0);
            flag.OnClickButton();
            EngineHost.Run(0.6f);
            Assert.Equal(scene, LoadingScene.sceneToLoad);
        }
    }

    [Fact]
    public void ShopAndCatalogueButtonsAndTheMapFade()
    {
        var menu = OpenMenu();
        // The map's aberration starts at full intensity and fades to 0 by 2.6 seconds.
        var aberration = Object.FindObjectOfType<MapAberration>();
        Assert.Equal(1f, aberration.intensity);
        EngineHost.Run(2.6f);
        Assert.Equal(0f, aberration.intensity, 3);

        // The shop is clicked twice and then the catalogue, yet after four frames the scene is
        // Category and currentLevel is -1, the value the other tests restore.
        menu.OnClickUpgradeShop();
        menu.OnClickUpgradeShop();
        menu.OnClickCategory();
        Assert.True(Context.Waiting.gameObject.activeSelf);
        EngineHost.Step(4);
        Assert.Equal("Category", SceneManager.GetActiveScene().name);
        Assert.Equal(-1, UpgradeShopController.currentLevel);
    }

    [Fact]
    public void LoadingShowsATipFadesAndActivatesTheTarget()
    {
        MenuScenes.Register();
        // The Loading scene opens first, with its text ending in a period and the fade overlay's
        // _Value at 1.
        LoadingScene.LoadScene("MainGame");
        EngineHost.Step();
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        var loading = Object.FindObjectOfType<LoadingScene>();
        Assert.EndsWith(".", loading.loadingText.text);
        Assert.Equal(1f, loading.fadeOverlay.material.GetFloat("_Value"));

        // After three frames the text is empty while Loading stays active; the 0.6 second fade
        // then brings in the target scene.
        EngineHost.Step(3);
        Assert.Equal("", loading.loadingText.text);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        EngineHost.Run(0.6f);
        Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CataloguePagesDetailAndBack()
    {
        // Seven monsters, only the last of them a boss.
        var monsters = Enumerable.Range(0, 7).Select(i => MenuScenes.Monster("M" + i, i == 6)).ToArray();
        var view = MenuScenes.Category(monsters);
        EngineHost.Step();
        var next = GameObject.Find("Next").GetComponent<Button>();
        var previous = GameObject.Find("Previous").GetComponent<Button>();
        Assert.Equal("M0", GameObject.Find("monsterNameText").GetComponent<Text>().text);
        Assert.False(previous.interactable);
        Assert.True(next.interactable);

        // The next page starts at M6, the seventh monster, and its second cell is empty with its
        // button hidden and no sprite, so six monsters fill the first page.
        view.OnClickNextPageButton();
        Assert.True(previous.interactable);
        Assert.False(next.interactable);
        Assert.Equal("M6", GameObject.Find("Cell0").GetComponent<Image>().sprite.name);
        Assert.False(GameObject.Find("Cell1").transform.Find("Button").gameObject.activeSelf);
        Assert.Null(GameObject.Find("Cell1").GetComponent<Image>().sprite);

        // A boss's detail shows the boss text and no stat panel.
        GameObject.Find("Cell0").GetComponent<CategoryCellItem>().OnClickCellButton();
        Assert.Equal("M6", GameObject.Find("monsterNameText").GetComponent<Text>().text);
        Assert.True(GameObject.Find("bossText").activeSelf);
        Assert.Null(GameObject.Find("StatPanel"));

        // Back on the first page, Cell2 holds M2, whose detail shows its stats.
        view.OnClickPreviousPageButton();
        GameObject.Find("Cell2").GetComponent<CategoryCellItem>().OnClickCellButton();
        Assert.Equal("M2 health", GameObject.Find("healthText").GetComponent<Text>().text);
        Assert.NotNull(GameObject.Find("StatPanel"));

        MenuScenes.Register();
        // With a level to return to, Escape on the catalogue loads that level: 16 falls in the
        // desert range as 20 does.
        UpgradeShopController.currentLevel = 16;
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step(2);
        Assert.Equal(16, GameManager.Level);
        Assert.Equal("MainGame_Desert", LoadingScene.sceneToLoad);
        // currentLevel is static, so it is set back for the tests that follow.
        UpgradeShopController.currentLevel = -1;
    }
}
