using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
    [Fact]
    public void J18_LevelStartReadsTheWavesAndMakesTheirSpawners()
    {
        var battle = BattleScene.Open(9);
        var game = battle.game;
        var spawners = game.spawnerMonster.Cast<Transform>().ToArray();
        // level9: wave 0 Orc and OrcArcher, wave 1 the same, wave 2 Orc and the CaveTroll boss.
        Assert.Equal(new[] { "wave0", "wave0", "wave1", "wave1", "wave2", "wave2" }, spawners.Select(s => s.name));
        var troll = spawners[5].GetComponent<GameSpawner>();
        Assert.Equal(3f, troll.delayTimeAtStart);
        Assert.Equal(1f, troll.Cooldown);
        Assert.Equal(1, troll.maxNumberOfMonster);
        Assert.Equal(game.monsterPool, troll.monsterPool);
        Assert.Same(game.towerTargetPoint, spawners[5].GetChild(0).GetComponent<MonsterController>().target);
        Assert.All(spawners, s => Assert.False(s.gameObject.activeSelf));
        Assert.Equal("Level 10", game.levelLabel.text);
        Assert.Equal(1f, game.myHealthBar.fillAmount);
        Assert.Equal(Camera.main.ScreenToWorldPoint(Vector3.zero).x, battle.tower.position.x);
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0)).x, game.forestTrans.position.x);
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Battle", game.GetComponent<AudioSource>().clip.name);
        Assert.False(MusicManager.instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, Singleton<AdmobManager>.Instance.InterstitialRequests);
    }
}

public class BattleFlowTests : GameTest
{
    private static Text SlotLabel(BattleScene battle, int slot) => battle.game.cannonBulletLabel[slot];

    [Fact]
    public void J19_PickCannonsIntoFreeSlotsRemoveAndBattle()
    {
        BattleScene.Unlock("Ice Cannon");
        BattleScene.Unlock("Fire Cannon");
        PlayerPrefs.SetInt("CANONIce Cannon", 1);
        var battle = BattleScene.Open(2);
        var grid = battle.pick.canonGrid;
        Assert.Equal("IceCannon", grid.GetChild(0).name);
        Assert.Equal("FireCannon", grid.GetChild(1).name);
        Assert.Equal("Ice Cannon", grid.GetChild(0).Find("Image").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { false, false, false, true }, grid.GetChild(0).Find("Medal").Cast<Transform>().Select(m => m.gameObject.activeSelf));
        Assert.False(grid.GetChild(2).Find("Image").gameObject.activeSelf);
        // The level 2 hand shows once, though each unlocked cannon asks for it.
        EngineHost.Step();
        Assert.Single(Object.FindObjectsOfType<TutoriolHand>());

        battle.pick.PickItem("IceCannon", null, grid.GetChild(0));
        battle.pick.PickItem("FireCannon", null, grid.GetChild(1));
        Assert.Equal(new[] { 1, 5, 5 }, battle.game.canonBulletArrays);
        Assert.Equal("5", SlotLabel(battle, 2).text);
        Assert.False(grid.GetChild(0).GetComponent<Button>().enabled);
        Assert.Equal(Color.grey, grid.GetChild(0).GetComponent<Image>().color);

        battle.pick.pickedSlot[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0, battle.game.canonBulletArrays[1]);
        Assert.False(battle.pick.pickedSlot[1].Find("Icon").gameObject.activeSelf);
        Assert.True(grid.GetChild(0).GetComponent<Button>().enabled);

        battle.pick.OnClickBattle();
        Assert.Equal(new[] { "SteelCannon", "", "FireCannon" }, battle.game.canonBulletName);
        Assert.Equal(new[] { "FireCannon", "Gold", "HP" }, battle.game.itemList.Select(i => i.itemName));
        Assert.False(battle.pick.gameObject.activeSelf);
        Assert.True(battle.game._isStartedGame);
    }

    [Fact]
    public void J20_BattleStartPlacesGuideSupportersSteelCannonAndFirstWave()
    {
        BattleScene.Unlock("Revenant", "SUPPORTER");
        var battle = BattleScene.Open(3);
        battle.Battle();
        var game = battle.game;
        Assert.Equal(30, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "Point(Clone)" && !r.enabled));
        Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
        Assert.Equal(new[] { true, false }, game.spawnerMonster.Cast<Transform>().Select(s => s.gameObject.activeSelf));
        var revenant = Assert.Single(game.supporterArrays);
        Assert.Equal("Revenant", revenant.name);
        Assert.Equal(battle.tower.Find("Sup_Revenant").localPosition, revenant.transform.parent.localPosition);
        Assert.Equal(30f, revenant.damage);
        Assert.Equal(10, revenant.AttackRange);
        Assert.Equal(2f, revenant.cooldownTime);
        Assert.Equal("SteelCannon(Clone)", game.canonKeeper.GetChild(game.canonKeeper.childCount - 1).name);
        Assert.True(game.shootButton.activeSelf);
        Assert.True(game.monsterPool.gameObject.activeSelf);
        Assert.Contains("Gun:SteelCannon", Analytics.Events);

        EngineHost.Run(0.1f);
        Assert.Single(battle.Monsters());
    }

    [Fact]
    public void J21_HoldSwingsReleaseFiresWithAmmoReloadAndGuide()
    {
        BattleScene.Unlock("Ice Cannon");
        BattleScene.Unlock("Triple Cannon");
        var battle = BattleScene.Open(4);
        battle.Battle("IceCannon", "TripleCannon");
        var game = battle.game;
        var canon = game.canonKeeper.GetComponentInChildren<CanonController>();

        game.OnPointerDown();
        EngineHost.Run(0.3f);
        Assert.True(canon.transform.localRotation.z > 0.1f);
        Assert.True(game.angleAnim.GetBool("isShow"));
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Point(Clone)" && r.enabled);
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

        game.ChangeCanon("TripleCannon", 2);
        EngineHost.Step();
        game.canonBulletArrays[2] = 1;
        game.OnPointerUp();
        Assert.Equal(3, battle.Live<Projectile>("TripleProjectile(Clone)").Length);
        Assert.Equal("0", SlotLabel(battle, 2).text);
        Assert.Single(battle.Live<Transform>("OutOfAmmo(Clone)"));
        game.OnPointerDown();
        EngineHost.Run(1.1f);
        Assert.Empty(battle.Live<Transform>("OutOfAmmo(Clone)"));
        Assert.Equal(0f, game.canonKeeper.GetComponentInChildren<CanonController>().transform.localRotation.z);
    }

    [Fact]
    public void J21_TheSunrayDeviceSlidesInAndFiresItsVolleyAtTheHitPoint()
    {
        BattleScene.Unlock("Sunray Cannon");
        var battle = BattleScene.Open(7);
        battle.Battle("SunrayCannon");
        battle.game.ChangeCanon("SunrayCannon", 1);
        EngineHost.Step();
        var canon = battle.game.canonKeeper.GetComponentInChildren<CanonController>();
        var device = canon._supportDeviceOfSunray;
        Assert.True(device.gameObject.activeSelf);
        Assert.Equal(canon.transform.position.y + 5, device.transform.position.y, 1);
        EngineHost.Run(3.1f);
        Assert.Equal(canon.transform.position.y + 2.5f, device.transform.position.y, 2);

        battle.game.OnPointerUp();
        var shot = Assert.Single(battle.Live<Projectile>("SunrayProjectile(Clone)"));
        var land = BattleScene.Place(new GameObject("Land", typeof(BoxCollider2D)), 2, -3).GetComponent<BoxCollider2D>();
        land.tag = "Land";
        shot.core.transform.position = new Vector3(2, -3);
        shot.core.SendMessage("OnCollisionEnter2D", new Collision2D(land));
        var volley = Assert.Single(battle.Live<Projectile>("SunrayShot(Clone)"));
        Assert.Equal((new Vector3(2, -3) - device.transform.position).normalized, device.transform.up);
        Assert.Equal(80f, volley._damage);
        EngineHost.Step();
        Assert.True(shot == null);
    }

    [Fact]
    public void J22_ChangeCanonBySlot()
    {
        BattleScene.Unlock("Ice Cannon");
        var battle = BattleScene.Open(6);
        var game = battle.game;
        game.ChangeCanon("IceCannon", 1);
        Assert.Null(game.canonKeeper.GetComponentInChildren<CanonController>());
        battle.Battle("IceCannon");
        var steel = game.canonKeeper.GetComponentInChildren<CanonController>();
        game.ChangeCanon("", 1);
        EngineHost.Step();
        Assert.True(steel != null);

        battle.pick.pickedSlot[1].GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.True(steel == null);
        Assert.Equal(1, game.currentCanonIndex);
        Assert.Equal("IceCannon(Clone)", game.canonKeeper.GetComponentInChildren<CanonController>().transform.parent.name);
        Assert.Equal(Color.white, battle.pick.pickedSlot[0].GetComponent<Image>().color);
        Assert.Equal(new Color(255, 237, 0, 255), battle.pick.pickedSlot[1].GetComponent<Image>().color);
    }
}
