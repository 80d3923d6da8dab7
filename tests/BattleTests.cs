/*
 * Tests that drive code-built battle scenes through EngineHost. Each test sets the state it needs,
 * such as unlocks in PlayerPrefs or the gold total, then opens a level with BattleScene.Open. It
 * presses buttons or calls GameManager handlers, advances time with Step or Run, and checks scene
 * objects, saves, analytics events and ad or social records. BattleTests covers level start and
 * wave files. BattleFlowTests covers picking, switching and firing cannons. BattleEndTests covers
 * items, waves, winning, losing, the result buttons, ads, pausing and the wave controls.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
    [Fact]
    public void LevelStartReadsTheWavesAndMakesTheirSpawners()
    {
        var battle = BattleScene.Open(9);
        var game = battle.game;
        // The spawners are the children of spawnerMonster, two per wave, each named after its
        // wave.
        var spawners = game.spawnerMonster.Cast<Transform>().ToArray();
        // level9: wave 0 Orc and OrcArcher, wave 1 the same, wave 2 Orc and the CaveTroll boss.
        Assert.Equal(new[] { "wave0", "wave0", "wave1", "wave1", "wave2", "wave2" }, spawners.Select(s => s.name));
        // Index 5 is the second spawner of wave 2, the CaveTroll boss.
        var troll = spawners[5].GetComponent<GameSpawner>();
        Assert.Equal(3f, troll.delayTimeAtStart);
        Assert.Equal(1f, troll.Cooldown);
        Assert.Equal(1, troll.maxNumberOfMonster);
        Assert.Equal(game.monsterPool, troll.monsterPool);
        Assert.Same(game.towerTargetPoint, spawners[5].GetChild(0).GetComponent<MonsterController>().target);
        // The spawners exist after the first frame but stay inactive until the battle starts.
        Assert.All(spawners, s => Assert.False(s.gameObject.activeSelf));
        // The label shows the level plus one, so level 9 reads "Level 10".
        Assert.Equal("Level 10", game.levelLabel.text);
        Assert.Equal(1f, game.myHealthBar.fillAmount);
        // The tower sits at the left screen edge and the forest at the right edge.
        Assert.Equal(Camera.main.ScreenToWorldPoint(Vector3.zero).x, battle.tower.position.x);
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0)).x, game.forestTrans.position.x);
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Battle", game.GetComponent<AudioSource>().clip.name);
        Assert.False(MusicManager.instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, Singleton<AdmobManager>.Instance.InterstitialRequests);

        // An entry with three fields (no count) makes no spawner and adds nothing to the wave.
        var file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "LevelData", "level50.txt");
        System.IO.File.WriteAllText(file, "START\nOrc/0/3|Orc/0/3/2\nEND\n");
        try { battle = BattleScene.Open(50); } finally { System.IO.File.Delete(file); }
        battle.Battle();
        // Single shows that the three-field entry made no spawner, and the remaining spawner is
        // the one that Battle activated.
        Assert.True(Assert.Single(battle.game.spawnerMonster.Cast<Transform>()).gameObject.activeSelf);
    }
}

public class BattleFlowTests : GameTest
{
    private static Text SlotLabel(BattleScene battle, int slot) => battle.game.cannonBulletLabel[slot];

    [Fact]
    public void PickCannonsIntoFreeSlotsRemoveAndBattle()
    {
        // Both cannons are unlocked, then Ice Cannon's key is overwritten with 1.
        BattleScene.Unlock("Ice Cannon");
        BattleScene.Unlock("Fire Cannon");
        PlayerPrefs.SetInt("CANONIce Cannon", 1);
        var battle = BattleScene.Open(2);
        var grid = battle.pick.canonGrid;
        // The first grid cells take the keys of the unlocked cannons in Canons order, and the
        // third cell's image stays hidden.
        Assert.Equal("IceCannon", grid.GetChild(0).name);
        Assert.Equal("FireCannon", grid.GetChild(1).name);
        Assert.Equal("Ice Cannon", grid.GetChild(0).Find("Image").GetComponent<Image>().sprite.name);
        // With Ice Cannon's key at 1, only the fourth of its four medals is shown.
        Assert.Equal(new[] { false, false, false, true }, grid.GetChild(0).Find("Medal").Cast<Transform>().Select(m => m.gameObject.activeSelf));
        Assert.False(grid.GetChild(2).Find("Image").gameObject.activeSelf);
        // The level 2 hand shows once, though each unlocked cannon asks for it.
        EngineHost.Step();
        Assert.Single(Object.FindObjectsOfType<TutoriolHand>());

        // Picking fills the free slots 1 and 2 with the cap of 5 each, and slot 0 keeps its 1. The
        // picked cell's button is disabled and the cell turns grey.
        battle.pick.PickItem("IceCannon", null, grid.GetChild(0));
        battle.pick.PickItem("FireCannon", null, grid.GetChild(1));
        Assert.Equal(new[] { 1, 5, 5 }, battle.game.canonBulletArrays);
        Assert.Equal("5", SlotLabel(battle, 2).text);
        Assert.False(grid.GetChild(0).GetComponent<Button>().enabled);
        Assert.Equal(Color.grey, grid.GetChild(0).GetComponent<Image>().color);

        // Clicking a filled slot removes its cannon: the ammo drops to 0, the icon hides and the
        // grid cell is enabled again.
        battle.pick.pickedSlot[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0, battle.game.canonBulletArrays[1]);
        Assert.False(battle.pick.pickedSlot[1].Find("Icon").gameObject.activeSelf);
        Assert.True(grid.GetChild(0).GetComponent<Button>().enabled);

        battle.pick.OnClickBattle();
        // Slot 0 holds Steel, the emptied slot 1 holds an empty name, and Fire is in slot 2.
        Assert.Equal(new[] { "SteelCannon", "", "FireCannon" }, battle.game.canonBulletName);
        // The item list keeps Gold, HP and the items of the picked cannons in Items order;
        // IceCannon is gone because it was removed.
        Assert.Equal(new[] { "FireCannon", "Gold", "HP" }, battle.game.itemList.Select(i => i.itemName));
        Assert.False(battle.pick.gameObject.activeSelf);
        Assert.True(battle.game._isStartedGame);
    }

    [Fact]
    public void BattleStartPlacesGuideSupportersSteelCannonAndFirstWave()
    {
        // Supporters use the "SUPPORTER" prefix.
        BattleScene.Unlock("Revenant", "SUPPORTER");
        var battle = BattleScene.Open(3);
        battle.Battle();
        var game = battle.game;
        // The battle start creates 30 trajectory dots, all hidden.
        Assert.Equal(30, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "Point(Clone)" && !r.enabled));
        Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
        // Only wave 0's spawner runs; wave 1's spawner waits.
        Assert.Equal(new[] { true, false }, game.spawnerMonster.Cast<Transform>().Select(s => s.gameObject.activeSelf));
        // The Revenant is placed at its tower point and takes its values from the supporter data:
        // damage 30, range 10 and a cooldown of 2.
        var revenant = Assert.Single(game.supporterArrays);
        Assert.Equal("Revenant", revenant.name);
        Assert.Equal(battle.tower.Find("Sup_Revenant").localPosition, revenant.transform.parent.localPosition);
        Assert.Equal(30f, revenant.damage);
        Assert.Equal(10, revenant.AttackRange);
        Assert.Equal(2f, revenant.cooldownTime);
        // Steel Cannon is placed without any pick, as the keeper's last child.
        Assert.Equal("SteelCannon(Clone)", game.canonKeeper.GetChild(game.canonKeeper.childCount - 1).name);
        Assert.True(game.shootButton.activeSelf);
        Assert.True(game.monsterPool.gameObject.activeSelf);
        Assert.Contains("Gun:SteelCannon", Analytics.Events);

        EngineHost.Run(0.1f);
        Assert.Single(battle.Monsters());
    }

    [Fact]
    public void HoldSwingsReleaseFiresWithAmmoReloadAndGuide()
    {
        BattleScene.Unlock("Ice Cannon");
        BattleScene.Unlock("Triple Cannon");
        var battle = BattleScene.Open(4);
        battle.Battle("IceCannon", "TripleCannon");
        var game = battle.game;
        var canon = game.canonKeeper.GetComponentInChildren<CanonController>();

        // Holding for 0.3 s swings the cannon up and shows the angle indicator and the trajectory
        // dots.
        game.OnPointerDown();
        EngineHost.Run(0.3f);
        Assert.True(canon.transform.localRotation.z > 0.1f);
        Assert.True(game.angleAnim.GetBool("isShow"));
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Point(Clone)" && r.enabled);
        // The release fires one normal shot from Steel Cannon that deals 20 (10 + 10 × 1) and
        // moves right. Slot 0 still holds 1 shot afterwards, and the dots are hidden again.
        game.OnPointerUp();
        var shot = Assert.Single(battle.Live<Projectile>("NormalProjectile(Clone)"));
        Assert.Equal(20f, shot._damage);
        Assert.Same(canon, shot.core.GetComponent<ProjectileDetectCollision>().canonController);
        Assert.True(shot.core.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.Equal(1, game.canonBulletArrays[0]);
        Assert.DoesNotContain(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Point(Clone)" && r.enabled);

        // Reloading: a second release fires nothing until 0.6 s have passed.
        game.OnPointerUp();
        Assert.Single(battle.Live<Projectile>("NormalProjectile(Clone)"));
        EngineHost.Run(0.7f);
        game.OnPointerUp();
        Assert.Equal(2, battle.Live<Projectile>("NormalProjectile(Clone)").Length);

        // After switching to Triple Cannon in slot 2, its ammo is forced to 1. One release then
        // makes three triple shots, sets the label to "0" and shows the out-of-ammo label.
        game.ChangeCanon("TripleCannon", 2);
        EngineHost.Step();
        game.canonBulletArrays[2] = 1;
        game.OnPointerUp();
        Assert.Equal(3, battle.Live<Projectile>("TripleProjectile(Clone)").Length);
        Assert.Equal("0", SlotLabel(battle, 2).text);
        Assert.Single(battle.Live<Transform>("OutOfAmmo(Clone)"));
        // Holding while out of ammo does not swing the cannon, and the label clears within 1.1 s.
        game.OnPointerDown();
        EngineHost.Run(1.1f);
        Assert.Empty(battle.Live<Transform>("OutOfAmmo(Clone)"));
        Assert.Equal(0f, game.canonKeeper.GetComponentInChildren<CanonController>().transform.localRotation.z);
    }

    [Fact]
    public void TheSunrayDeviceSlidesInAndFiresItsVolleyAtTheHitPoint()
    {
        BattleScene.Unlock("Sunray Cannon");
        var battle = BattleScene.Open(7);
        battle.Battle("SunrayCannon");
        battle.game.ChangeCanon("SunrayCannon", 1);
        EngineHost.Step();
        var canon = battle.game.canonKeeper.GetComponentInChildren<CanonController>();
        var device = canon._supportDeviceOfSunray;
        // The device starts 5 units above the cannon and settles 2.5 units above it after 3.1 s.
        Assert.True(device.gameObject.activeSelf);
        Assert.Equal(canon.transform.position.y + 5, device.transform.position.y, 1);
        EngineHost.Run(3.1f);
        Assert.Equal(canon.transform.position.y + 2.5f, device.transform.position.y, 2);

        battle.game.OnPointerUp();
        var shot = Assert.Single(battle.Live<Projectile>("SunrayProjectile(Clone)"));
        // A fake "Land" collision at (2, -3) stands in for the shot hitting the ground.
        var land = BattleScene.Place(new GameObject("Land", typeof(BoxCollider2D)), 2, -3).GetComponent<BoxCollider2D>();
        land.tag = "Land";
        shot.core.transform.position = new Vector3(2, -3);
        shot.core.SendMessage("OnCollisionEnter2D", new Collision2D(land));
        // The device turns so that its up axis points at the hit point, and the volley deals 80
        // (10 + 10 × 7).
        var volley = Assert.Single(battle.Live<Projectile>("SunrayShot(Clone)"));
        Assert.Equal((new Vector3(2, -3) - device.transform.position).normalized, device.transform.up);
        Assert.Equal(80f, volley._damage);
        EngineHost.Step();
        // Unity's overloaded == reports a destroyed object as null, which is how the tests check
        // destruction.
        Assert.True(shot == null);
    }

    [Fact]
    public void ChangeCanonBySlot()
    {
        BattleScene.Unlock("Ice Cannon");
        var battle = BattleScene.Open(6);
        var game = battle.game;
        // Before the battle starts, changing the cannon places nothing.
        game.ChangeCanon("IceCannon", 1);
        Assert.Null(game.canonKeeper.GetComponentInChildren<CanonController>());
        battle.Battle("IceCannon");
        var steel = game.canonKeeper.GetComponentInChildren<CanonController>();
        // An empty cannon name keeps the current cannon.
        game.ChangeCanon("", 1);
        EngineHost.Step();
        Assert.True(steel != null);

        // Clicking slot 1 destroys Steel Cannon, selects index 1, places Ice Cannon and recolours
        // the slots to show the selection.
        battle.pick.pickedSlot[1].GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.True(steel == null);
        Assert.Equal(1, game.currentCanonIndex);
        Assert.Equal("IceCannon(Clone)", game.canonKeeper.GetComponentInChildren<CanonController>().transform.parent.name);
        Assert.Equal(Color.white, battle.pick.pickedSlot[0].GetComponent<Image>().color);
        Assert.Equal((Color)new Color32(255, 237, 0, 255), battle.pick.pickedSlot[1].GetComponent<Image>().color);
    }
}

public class BattleEndTests : GameTest
{
    /// <summary>Runs until the wave's monsters are out, then kills them all with true damage.</summary>
    private static void ClearWave(BattleScene battle, int count)
    {
        while (battle.Monsters().Length < count) EngineHost.Run(0.5f);
        // Waits 2.1 s after the kills so that the dead monsters and the wave change are finished.
        foreach (var monster in battle.Monsters()) monster.Hit(1000, 2);
        EngineHost.Run(2.1f);
    }

    [Fact]
    public void ItemsDropAndAreTappedForAmmoGoldOrHealth()
    {
        BattleScene.Unlock("Ice Cannon");
        var battle = BattleScene.Open(3);
        battle.Battle("IceCannon");
        var game = battle.game;
        Assert.Equal(new[] { "Gold", "HP", "IceCannon" }, game.itemList.Select(i => i.itemName));
        // Calls GenItem up to 200 times until a clone of any of the three items exists, then
        // returns the first clone found.
        Item Drop()
        {
            for (var i = 0; i < 200 && battle.Live<Item>("Gold(Clone)").Length + battle.Live<Item>("HP(Clone)").Length + battle.Live<Item>("IceCannon(Clone)").Length == 0; i++)
            {
                game.GenItem(new Vector3(0, 0));
            }
            return Object.FindObjectsOfType<Item>().First(i => i.name.EndsWith("(Clone)"));
        }

        var item = Drop();
        Assert.True(item.GetComponent<Rigidbody2D>().velocity.y > 0);
        EngineHost.Step();
        Assert.Single(Object.FindObjectsOfType<TutoriolHand>());
        var ammo = game.canonBulletArrays[1];
        var gold = game.goldRewarded;
        // Tapping an Ice Cannon item adds 1 to slot 1's ammo, and tapping a Gold item adds 20
        // gold.
        BattleScene.Tap(item.transform.position);
        EngineHost.Step();
        Assert.Equal(ammo + (item.itemName == "IceCannon" ? 1 : 0), game.canonBulletArrays[1]);
        Assert.Equal(gold + (item.itemName == "Gold" ? 20 : 0), game.goldRewarded);
        EngineHost.Run(1f);
        Assert.True(item == null);

        // The tower drops to 0.5 health; with the list narrowed to HP, the next drop must be a
        // health item, and tapping it raises the bar to 0.8.
        game.Hit(50);
        game.itemList.RemoveAll(i => i.itemName != "HP");
        item = Drop();
        BattleScene.Tap(item.transform.position);
        EngineHost.Step();
        Assert.Equal(0.8f, game.myHealthBar.fillAmount, 3);
        // A health effect clone is shown for under 1.6 s, while the template stays hidden.
        Assert.Single(battle.Live<Transform>("HealthFx(Clone)"));
        Assert.False(game.healthFx.activeSelf);
        EngineHost.Run(1.6f);
        Assert.Empty(battle.Live<Transform>("HealthFx(Clone)"));

        // An item that is never tapped is gone after 5.8 s.
        item = Drop();
        EngineHost.Run(5.8f);
        Assert.True(item == null);
    }

    [Fact]
    public void WavesFollowEachOtherAndTheWinIsSaved()
    {
        GameUtils.Gold = 0;
        var battle = BattleScene.Open(2);
        battle.Battle();
        var game = battle.game;
        Assert.Equal(1 / 3f, game.waveBarSlider.value, 3);
        // Clearing wave 0's three monsters removes its spawner and starts wave 1's.
        ClearWave(battle, 3);
        Assert.Equal(new[] { "wave1" }, game.spawnerMonster.Cast<Transform>().Select(s => s.name));
        Assert.True(game.spawnerMonster.GetChild(0).gameObject.activeSelf);
        Assert.Equal(0f, game.waveBarSlider.value);

        // The tower takes 50 damage before the last wave, and the win then scores 2 of 3 stars.
        game.Hit(50);
        ClearWave(battle, 4);
        Assert.True(game.isFinishGame);
        Assert.Equal(850, game.goldRewarded);
        // The save moves to level 3 and records 2 stars for level 2; the win is also sent to
        // analytics and the stars leaderboard.
        var save = LevelController.LoadGame();
        Assert.Equal(3, save.CurrentLevel);
        Assert.Equal(2, save.StarDictionary[2]);
        Assert.Contains("EndGameWin:2", Analytics.Events);
        Assert.Contains(Social.ScoreReports, r => r.Board == "LEADERBOARD_STARS_ID" && r.Score == 2);
        Assert.Equal("End", game.GetComponent<AudioSource>().clip.name);
        // After 2.1 s the board shows the gold with a "+", two lit stars and the "win_loop"
        // animation.
        EngineHost.Run(2.1f);
        var board = game.resultPanel.transform.GetChild(0);
        Assert.True(board.gameObject.activeSelf);
        Assert.Equal("+" + game.goldRewarded, board.Find("Mainboard/Point").GetComponent<Text>().text);
        Assert.Equal(new[] { true, true, false }, board.Find("Smallboard/Stars").Cast<Transform>().Select(s => s.GetChild(0).gameObject.activeSelf));
        Assert.Equal("win_loop", game.skeletonResultAnim.state.GetCurrent(0).Animation.Name);
        board.Find("Mainboard/Next").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(3, GameManager.Level);
    }

    [Fact]
    public void UnlockLevelsShowTheUnlockAndTheLastLevelTheEndPanel()
    {
        var battle = BattleScene.Open(0);
        battle.Battle();
        // Level 0 has two waves, of three and then four monsters; clearing them unlocks Revenant
        // before the game counts as finished.
        ClearWave(battle, 3);
        ClearWave(battle, 4);
        Assert.Equal("Revenant Unlocked !", battle.game.unlockedPanel.transform.Find("Text").GetComponent<Text>().text);
        Assert.NotNull(battle.game.supporterDataArrays[2].CurrentStatData);
        Assert.False(battle.game.isFinishGame);
        // After the win, the unlock panel shrinks to zero within 0.6 s and the result panel shows.
        battle.game.Win();
        EngineHost.Run(0.6f);
        Assert.Equal(Vector3.zero, battle.game.unlockedPanel.transform.localScale);
        Assert.True(battle.game.resultPanel.activeSelf);

        // Winning level 49 shows the "EndAll" panel and saves level 50.
        battle = BattleScene.Open(49);
        battle.game.Win();
        EngineHost.Step();
        Assert.True(GameObject.Find("EndAll") != null);
        Assert.Equal(50, LevelController.LoadGame().CurrentLevel);
    }

    [Fact]
    public void TowerHitsLowerHealthUntilTheGameIsLost()
    {
        var battle = BattleScene.Open(1);
        battle.Battle();
        var game = battle.game;
        // The bar is a fraction of 100 health: 30 damage gives 0.7, and 80 more brings it to 0.
        game.Hit(30);
        Assert.Equal(0.7f, game.myHealthBar.fillAmount, 3);
        game.Hit(80);
        Assert.Equal(0f, game.myHealthBar.fillAmount);
        Assert.True(game.isFinishGame);
        Assert.True(battle.tower.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("LoseAnim"));
        Assert.Equal("End", game.GetComponent<AudioSource>().clip.name);
        Assert.Contains("EndGameLose:1", Analytics.Events);
        EngineHost.Run(1.1f);
        var board = game.resultPanel.transform.GetChild(0);
        // On a loss the Mainboard image is removed and the Smallboard text shows.
        Assert.Null(board.Find("Mainboard/Image"));
        Assert.True(board.Find("Smallboard/Text").gameObject.activeSelf);
        // Next after a loss shows an interstitial ad and opens the upgrade shop for level 1.
        // currentLevel is static, so the test sets it back to -1 afterwards.
        board.Find("Mainboard/Next").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, Singleton<AdmobManager>.Instance.InterstitialShows);
        EngineHost.Step();
        Assert.Equal("UpgradeShop", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1, UpgradeShopController.currentLevel);
        UpgradeShopController.currentLevel = -1;
    }

    [Fact]
    public void ResultButtonsLoadTheNextLevelRestartOrTheMenu()
    {
        MenuScenes.Register();
        var battle = BattleScene.Open(14);
        // Level 15 is set and loaded through the loading scene in the desert theme, after one
        // interstitial ad.
        battle.game.NextLevel();
        Assert.Equal(15, GameManager.Level);
        EngineHost.Step();
        Assert.Equal("MainGame_Desert", LoadingScene.sceneToLoad);
        Assert.Equal(1, Singleton<AdmobManager>.Instance.InterstitialShows);

        // With the in-app purchase flag set, Restart resets the time scale and reloads the level,
        // and the interstitial count stays at 1.
        PlayerPrefs.SetInt("InAppPurchased", 1);
        battle = BattleScene.Open(24);
        Time.timeScale = 0;
        battle.game.Restart();
        Assert.Equal(1f, Time.timeScale);
        EngineHost.Step();
        Assert.Equal("MainGame_Desert", LoadingScene.sceneToLoad);
        Assert.Equal(1, Singleton<AdmobManager>.Instance.InterstitialShows);

        battle = BattleScene.Open(24);
        // Going to the menu opens MainMenu and plays the "MainTheme" music again.
        battle.game.OnClickMenu();
        EngineHost.Step();
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("MainTheme", MusicManager.instance.GetComponent<AudioSource>().clip.name);
        Assert.True(MusicManager.instance.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ARewardedVideoDoublesTheGold()
    {
        GameUtils.Gold = 9000;
        var battle = BattleScene.Open(2);
        var ads = battle.game.unityAdsManager;
        // Showing an ad before the battle has asked for ads leaves "Network Error !" on the
        // loading panel after 2.1 s.
        ads.OnClickShow(); // before the battle asks for ads: never initialized
        EngineHost.Run(2.1f);
        Assert.Equal("Network Error !", ads._loadingAdsPanel.GetChild(0).GetComponent<Text>().text);
        battle.Battle();
        // After the video the gold total is 10000 + 1000 + 500, the result reads "+ 2000", the
        // collector achievement progress is reported and the Mainboard image is removed.
        battle.game.AddPoint(1000);
        battle.game.Win();
        EngineHost.Run(2.1f);
        ads.OnClickShow();
        EngineHost.Step();
        Assert.Equal(10000 + 1000 + 500, GameUtils.Gold);
        Assert.Contains(Social.ProgressReports, r => r.AchievementId == "YOUR_BIG_COLLECTOR_ACHIEVEMENT_ID");
        Assert.Equal("+ 2000", battle.game.resultPanel.transform.Find("Board/Mainboard/Point").GetComponent<Text>().text);
        Assert.Equal(new[] { "rewardedVideo" }, UnityEngine.Advertisements.Advertisement.ShownPlacements);
        Assert.Null(battle.game.resultPanel.transform.Find("Board/Mainboard/Image"));
        EngineHost.Run(3.1f);
        Assert.False(ads._loadingAdsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        var battle = BattleScene.Open(1);
        battle.Battle();
        var game = battle.game;
        // Escape pauses the game: the time scale drops to 0 and the sound is muted, yet the pause
        // board still slides to y = 5 within 0.6 s.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(game.isPaused);
        Assert.True(game.pausePanel.activeSelf);
        Assert.True(game.GetComponent<AudioSource>().mute);
        EngineHost.Run(0.6f);
        Assert.Equal(5f, game.pausePanel.transform.GetChild(0).position.y, 2);

        game.OnClickResume();
        EngineHost.Run(0.6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.isPaused);
        Assert.False(game.pausePanel.activeSelf);
        Assert.False(game.GetComponent<AudioSource>().mute);

        // Losing focus through OnApplicationPause(true) also stops time.
        game.SendMessage("OnApplicationPause", true);
        Assert.Equal(0f, Time.timeScale);
        game.musicSliderBar.value = -30;
        game.soundEffectSliderBar.value = -10;
        game.OnChangeMusic();
        game.OnChangeSFX();
        Assert.Equal(-80f, MusicManager.instance.MusicVolume);
        Assert.Equal(-10f, MusicManager.instance.SoundVolume);
    }

    [Fact]
    public void NextWaveButtonAndHidingAWavesSpawner()
    {
        var battle = BattleScene.Open(5);
        battle.Battle();
        var game = battle.game;
        EngineHost.Run(0.1f);
        Assert.NotEmpty(battle.Monsters());
        // Next Wave removes the live monsters and leaves only wave 1's spawners.
        game.OnClickNextWave();
        EngineHost.Step();
        Assert.Empty(battle.Monsters());
        Assert.All(game.spawnerMonster.Cast<Transform>(), s => Assert.Equal("wave1", s.name));

        var button = Make.Node("Wave1", battle.canvas, typeof(Image));
        // HideShowMonster toggles every spawner's active state and colours the button grey when
        // hiding and white when showing.
        game.HideShowMonster(button);
        Assert.All(game.spawnerMonster.Cast<Transform>(), s => Assert.False(s.gameObject.activeSelf));
        Assert.Equal(Color.gray, button.GetComponent<Image>().color);
        game.HideShowMonster(button);
        Assert.All(game.spawnerMonster.Cast<Transform>(), s => Assert.True(s.gameObject.activeSelf));
        Assert.Equal(Color.white, button.GetComponent<Image>().color);
    }
}
