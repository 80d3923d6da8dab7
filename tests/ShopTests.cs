/*
 * Tests the upgrade shop scene: browsing cannon and supporter tabs, unlocking and upgrading with
 * gold, the first-visit tutorial box, and the back button. Build stands in for the scene file and
 * is registered as the UpgradeShop scene builder by Open; Panel gives each view its tabs, preview,
 * panels, gold lines and text fields, with Canon and Supporter making the data assets. The helpers
 * read texts and active flags by child path, and Message reads the shared confirm only while it is
 * shown. GameUtils.Gold is set before Open so the shop's gold label starts from it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>What the UpgradeShop scene file holds: the shop object, both views, the gold label,
    /// the tutorial box prefab and the data assets (Steel, maxed Ice, locked Fire; locked Knight, Magic).</summary>
    private static void Build()
    {
        // The box prefabs and the shared context come first, since the shop's confirm and tutorial
        // box use them.
        StartSceneHost.RegisterBoxes();
        Context.Init();
        var root = Make.Node("UpgradeShop", null, typeof(UpgradeShopController));
        var view = root.GetComponent<UpgradeShopView>();
        var model = root.GetComponent<UpgradeShopModel>();
        // Steel starts at 0 with costs 0, 50 and 80; Ice starts at 1 of its two entries, so it is
        // maxed; Fire starts at -1, so it is locked.
        model.canonModelList.AddRange(new[] { Canon("Steel", 0, 0, 50, 80), Canon("Ice", 1, 30, 60), Canon("Fire", -1, 40, 90) });
        // Knight is locked with costs 70 and 100; Magic is unlocked.
        model.supporterModelList.AddRange(new[] { Supporter("Knight", -1, 70, 100), Supporter("Magic", 0, 0, 45) });
        root.GetComponent<UpgradeShopController>().Set("view", view);
        view.model = model;
        view.canonView = Panel<CanonView, CanonItem>(root.transform, "canon", "upgradeCostText", "canonNameText", "capacityText", "damageText", "aoeText", "critText");
        view.supporterView = Panel<SupporterView, SupporterItem>(root.transform, "supporter", "upgradeCostText", "supportNameText", "statText");
        view.Set("_goldText", Make.Child<Text>(root.transform, "GoldText"));

        var box = Make.Node("UpgradeTutorialBox", null, typeof(UpgradeTutorialBox));
        // The tutorial box is given pointers, the Steel data for its cost, and the two tabs it
        // switches between.
        box.GetComponent<UpgradeTutorialBox>().Set("pointer", Make.Node("Pointer", box.transform).transform)
            .Set("backPointer", Make.Node("BackPointer", box.transform).transform).Set("steelCanonData", model.canonModelList[0])
            .Set("costText", Make.Child<Text>(box.transform, "Cost"))
            .Set("canonTab", Make.Node("CanonTab", box.transform)).Set("backTab", Make.Node("BackTab", box.transform));
        // Registered as a prefab so the shop can create the box from the boxes path.
        EngineHost.RegisterPrefab(StartSceneHost.Boxes + "UpgradeTutorialBox", box);
        root.Activate();
    }

    private static TView Panel<TView, TItem>(Transform root, string kind, params string[] texts) where TView : Component where TItem : Component
    {
        var view = Make.Child<TView>(root, kind);
        var t = view.transform;
        // One item prefab per view; the view fills its Tabs container with copies, one per data
        // asset.
        var item = Make.Node("Item", null, typeof(TItem), typeof(Image), typeof(Toggle));
        item.GetComponent<TItem>().Set("_image", item.GetComponent<Image>()).Set("_toggle", item.GetComponent<Toggle>())
            .Set("_grayScale", new Material { name = "Grey" }).Set("_lock", Make.Node("Lock", item.transform));
        var preview = Make.Child<Image>(t, "Preview");
        preview.material = new Material();
        var level = Make.Node("levelPanel", t);
        // Field names are built from kind, so canon and supporter views share this builder.
        view.Set(kind + "Container", Make.Node("Tabs", t).transform).Set(kind + "ItemPrefab", EngineHost.MakePrefab(item).GetComponent<TItem>())
            .Set(kind + "ToggleGroup", Make.Child<ToggleGroup>(t, "Group")).Set("previewImage", preview).Set("levelPanel", level)
            .Set("unlockPanel", Make.Node("unlockPanel", t)).Set("upgradePanel", Make.Node("upgradePanel", t))
            .Set("goldLineList", Enumerable.Range(0, 4).Select(i => Make.Child<Image>(level.transform, "Line" + i)).ToList());
        // costText is added to every panel's texts.
        foreach (var name in texts.Append("costText")) view.Set(name, Make.Child<Text>(t, name));
        return view;
    }

    private static CanonData Canon(string name, int start, params int[] costs)
    {
        var data = ScriptableObject.CreateInstance<CanonData>();
        data.dataName = name;
        data.StartingValue = start;
        // cap is 10 * index - 1, so entry 0 has -1, shown as Unlimited, and entry 1 has 9; damage,
        // range and crit rise with the index.
        data.dataList = costs.Select((c, i) => new CanonStatData { goldCost = c, cap = 10 * i - 1, minDamage = 10 + i, maxDamage = 20 + i, aoeRange = i + 0.5f, critRate = i }).ToList();
        return data;
    }

    private static SupporterData Supporter(string name, int start, params int[] costs)
    {
        var data = ScriptableObject.CreateInstance<SupporterData>();
        data.dataName = name;
        data.StartingValue = start;
        data.decription = name + " helps";
        data.dataList = costs.Select(c => new SupporterStatData { goldCost = c }).ToList();
        return data;
    }

    private static UpgradeShopView Open()
    {
        EngineHost.SceneBuilders["UpgradeShop"] = Build;
        EngineHost.OpenScene("UpgradeShop");
        EngineHost.Step();
        return Object.FindObjectOfType<UpgradeShopView>();
    }

    private static string Text(Component view, string name) => view.transform.Find(name).GetComponent<Text>().text;
    private static bool Shown(Component view, string path) => view.transform.Find(path).gameObject.activeSelf;
    private static void Select(Component view, string tab) => view.transform.Find("Tabs/" + tab).GetComponent<Toggle>().isOn = true;
    private static bool[] Lines(Component view) => Enumerable.Range(0, 4).Select(i => Shown(view, "levelPanel/Line" + i)).ToArray();
    /// <summary>
    /// Null while the confirm is hidden, so a test can check that no message was shown.
    /// </summary>
    private static string Message => Context.Confirm.gameObject.activeSelf ? Text(Context.Confirm, "Message") : null;

    [Fact]
    public void BrowseTabsStatsLockedAndMaxed()
    {
        var view = Open();
        var canon = view.canonView;
        // Steel shows Unlimited for its -1 cap and 50, the next entry's cost.
        Assert.Equal(new[] { "Steel", "Unlimited", "50" }, new[] { Text(canon, "canonNameText"), Text(canon, "capacityText"), Text(canon, "upgradeCostText") });
        Assert.Equal(new[] { false, false, false, false }, Lines(canon));

        Select(canon, "Ice");
        // Ice shows entry 1: damage 11 ~ 21, cap 9, range 1.5, crit 1, cost 60, and Maxed! in
        // place of an upgrade price.
        Assert.Equal(new[] { "Ice", "60", "11 ~ 21", "9", "1.5", "1", "Maxed!" },
            new[] { "canonNameText", "costText", "damageText", "capacityText", "aoeText", "critText", "upgradeCostText" }.Select(n => Text(canon, n)));
        // One gold line per level reached shows; Ice has one.
        Assert.Equal(new[] { true, false, false, false }, Lines(canon));
        Assert.False(Shown(canon, "Tabs/Ice/Lock"));

        Select(canon, "Fire");
        var tab = canon.transform.Find("Tabs/Fire").GetComponent<CanonItem>();
        Assert.Equal("Grey", tab.CurrentMaterial.name);
        Assert.True(Shown(tab, "Lock"));
        // A locked tab turns grey and shows its lock and the unlock panel only; its prices come
        // from entry 0, 40.
        Assert.Equal(new[] { true, false, false }, new[] { "unlockPanel", "upgradePanel", "levelPanel" }.Select(p => Shown(canon, p)));
        Assert.Equal(new[] { "40", "10 ~ 20", "40" }, new[] { Text(canon, "costText"), Text(canon, "damageText"), Text(canon, "upgradeCostText") });
        EngineHost.Run(0.6f);
        // The preview's _Value1 reaches 1 within 0.6 seconds.
        Assert.Equal(1f, canon.transform.Find("Preview").GetComponent<Image>().material.GetFloat("_Value1"));

        var supporter = view.supporterView;
        Assert.Equal(new[] { "Knight", "Knight helps", "70" }, new[] { Text(supporter, "supportNameText"), Text(supporter, "statText"), Text(supporter, "costText") });
        Assert.True(Shown(supporter, "unlockPanel"));
        Select(supporter, "Magic");
        Assert.Equal(new[] { "Magic helps", "45" }, new[] { Text(supporter, "statText"), Text(supporter, "upgradeCostText") });
        Assert.True(Shown(supporter, "upgradePanel"));
    }

    [Fact]
    public void UnlockAndUpgradeWithGoldNotEnoughAndMaxed()
    {
        GameUtils.Gold = 100;
        var view = Open();
        var canon = view.canonView;
        var steel = view.model.canonModelList[0];
        // 100 gold pays Steel's 50, leaving 50, and the next price shown is 80.
        canon.OnClickUnlockAndUpgradeButton();
        Assert.Equal(50, GameUtils.Gold);
        Assert.Equal(2, steel.UpgradeIndex);
        Assert.Equal(new[] { "50", "80" }, new[] { Text(view, "GoldText"), Text(canon, "upgradeCostText") });
        Assert.Equal(new[] { true, false, false, false }, Lines(canon));

        // 80 is more than the 50 left, so the alert shows and nothing changes.
        canon.OnClickUnlockAndUpgradeButton();
        Assert.Equal("You don't have enough gold!", Message);
        Assert.Equal((50, 2), (GameUtils.Gold, steel.UpgradeIndex));
        Context.Confirm.OnClickCloseButton();

        Select(canon, "Ice");
        // A maxed tab spends nothing and shows no message.
        canon.OnClickUnlockAndUpgradeButton();
        Assert.Null(Message);
        Assert.Equal((50, 2), (GameUtils.Gold, view.model.canonModelList[1].UpgradeIndex));

        Select(canon, "Fire");
        // Unlocking Fire costs its 40, leaving 10, and removes its lock and unlock panel.
        canon.OnClickUnlockAndUpgradeButton();
        Assert.Equal((10, 1), (GameUtils.Gold, view.model.canonModelList[2].UpgradeIndex));
        Assert.False(Shown(canon, "unlockPanel") || Shown(canon, "Tabs/Fire/Lock"));
        Assert.Equal("10", Text(view, "GoldText"));

        var supporter = view.supporterView;
        var knight = view.model.supporterModelList[0];
        supporter.OnClickUnlockAndUpgradeButton();
        Assert.Equal("You don't have enough gold!", Message);
        Assert.Equal((10, 0), (GameUtils.Gold, knight.UpgradeIndex));
        GameUtils.Gold = 100;
        // The 70 unlock leaves 30 of 100, and the next price is 100.
        supporter.OnClickUnlockAndUpgradeButton();
        Assert.Equal((30, 1), (GameUtils.Gold, knight.UpgradeIndex));
        Assert.Equal(new[] { "30", "100" }, new[] { Text(view, "GoldText"), Text(supporter, "upgradeCostText") });
        Assert.False(Shown(supporter, "unlockPanel") || Shown(supporter, "Tabs/Knight/Lock"));
    }

    [Fact]
    public void TutorialBoxOnceCostUpgradeAndBack()
    {
        GameUtils.Gold = 100;
        // The static flag asks for the tutorial, and opening the shop clears it.
        UpgradeShopView.isShowTutorial = true;
        var view = Open();
        EngineHost.Step();
        Assert.False(UpgradeShopView.isShowTutorial);
        var box = Assert.Single(Object.FindObjectsOfType<UpgradeTutorialBox>());
        Assert.Same(box, BaseBox.currentBaseBox);
        Assert.Equal("50", Text(box, "Cost"));
        var pointer = (RectTransform)box.transform.Find("Pointer");
        // Over 48 frames the pointer bobs up to 30 and comes back near 0.
        var ys = Enumerable.Range(0, 48).Select(_ => { EngineHost.Step(); return pointer.anchoredPosition.y; }).ToArray();
        Assert.Equal(30f, ys.Max(), 0);
        Assert.InRange(ys.Last(), 0f, 5f);

        // Upgrading through the box spends 50 on Steel and swaps the cannon tab for the back tab.
        box.OnClickUpgrade();
        Assert.False(Shown(box, "CanonTab"));
        Assert.True(Shown(box, "BackTab"));
        Assert.Equal((50, 2), (GameUtils.Gold, view.model.canonModelList[0].UpgradeIndex));

        box.OnClickBack();
        EngineHost.Step(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BackToTheMenuOrTheLevel()
    {
        Open().OnClickBackButton();
        // The waiting overlay shows during the two frames until the main menu opens, then hides.
        Assert.True(Context.Waiting.gameObject.activeSelf);
        EngineHost.Step(2);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(Context.Waiting.gameObject.activeSelf);

        EngineHost.SceneBuilders["Loading"] = () => MenuScenes.Loading();
        // With a level to return to, back goes through Loading to that level's scene: 20 is the
        // desert.
        UpgradeShopController.currentLevel = 20;
        try
        {
            Open().OnClickBackButton();
            Assert.Equal(20, GameManager.Level);
            EngineHost.Step();
            Assert.Equal(("Loading", "MainGame_Desert"), (SceneManager.GetActiveScene().name, LoadingScene.sceneToLoad));
            EngineHost.Step(4);
            EngineHost.Run(0.6f);
            Assert.Equal("MainGame_Desert", SceneManager.GetActiveScene().name);
        }
        finally { UpgradeShopController.currentLevel = -1; }
    }
}
