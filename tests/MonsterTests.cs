/*
 * Checks monster behaviour in a battle built by BattleScene: spawn timing and placement, walking
 * into range, attacks on the tower and on supporters, hit labels, deaths and rewards, leaving the
 * map, and each boss skill. Fight opens a level, sets the move pattern on the first spawner's orc
 * template and starts the battle, so every orc spawned from it moves that way. Quiet stops the
 * spawners so that Add can put cloned orcs into the monster pool by hand, dx beyond the tower, and
 * turn one into a boss with given skills. Positions use y -2 as the ground line and Edge as the
 * zero of distance, and timings come from EngineHost.Run seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Skill = MonsterController.SkillType;

public class MonsterTests : GameTest
{
    /// <summary>
    /// One unit right of the tower; Add and Place give distances from here.
    /// </summary>
    static float Edge(BattleScene b) => b.tower.position.x + 1;
    static float Fill(BattleScene b) => b.game.myHealthBar.fillAmount;
    /// <summary>
    /// The template orc is the first child of the first spawner; Add clones it, so a change to it
    /// reaches every later clone.
    /// </summary>
    static MonsterController Orc(BattleScene b) => b.game.spawnerMonster.GetChild(0).GetChild(0).GetComponent<MonsterController>();
    static MonsterController[] Named(BattleScene b, string name) => b.Live<MonsterController>(name);

    static BattleScene Fight(int level, MonsterController.MovePattern move = 0)
    {
        var b = BattleScene.Open(level);
        // Set on the template before the battle starts, so spawned orcs copy the pattern.
        Orc(b).movePattern = move;
        b.Battle();
        return b;
    }

    /// <summary>A battle with its spawners stopped, for monsters placed by hand.</summary>
    static BattleScene Quiet(string supporter = null)
    {
        if (supporter != null) BattleScene.Unlock(supporter, "SUPPORTER");
        var b = Fight(0);
        // Deactivating the spawner root leaves only monsters placed by hand.
        b.game.spawnerMonster.gameObject.SetActive(false);
        return b;
    }

    /// <summary>An orc put into the pool dx from the tower, as a spawner does; a boss with skills.</summary>
    static MonsterController Add(BattleScene b, float dx, params Skill[] skills)
    {
        // The clone is parented to the monster pool, as spawned monsters are (checked in the spawn
        // test).
        var go = Object.Instantiate(Orc(b).gameObject, b.game.monsterPool);
        var m = go.GetComponent<MonsterController>();
        // A boss gets range 10, cooldown 10 and 1000 health, a PointBomb node for its pointBomb
        // field, and inactive Shield and RecoveryHealth children that the Shield and Flare tests
        // find by name.
        if (skills.Length > 0)
        {
            (m._isBoss, m.skills, m.range, m.cooldown, m.health) = (true, skills, 10, 10, 1000);
            m.Set("pointBomb", Make.Node("PointBomb", go.transform).transform);
            foreach (var n in new[] { "Shield", "RecoveryHealth" }) Make.Node(n, go.transform).SetActive(false);
        }
        BattleScene.Place(go, Edge(b) + dx, -2).gameObject.SetActive(true);
        return m;
    }

    [Fact]
    public void SpawnersReleaseTheirCountAfterTheirDelayEveryCooldown()
    {
        var b = Fight(10);
        // Level 10 has one orc out by 1.9 seconds; by 10.1 seconds there are four orcs, two
        // archers and a bat.
        EngineHost.Run(1.9f);
        Assert.Equal(new[] { "Orc" }, b.Monsters().Select(m => m.name));
        EngineHost.Run(8.2f);
        Assert.Equal(new[] { 4, 2, 1 }, new[] { "Orc", "OrcArcher", "FlyBat" }.Select(n => Named(b, n).Length));
        Assert.All(Named(b, "Orc"), m => Assert.Equal((new Vector3(8, -2), 1.5f, b.game.monsterPool), (m.transform.position, m.range, m.transform.parent)));
        // Archers stand on the ground with a range within 0.5 of 5 but never exactly 5, so it is
        // varied per monster.
        Assert.All(Named(b, "OrcArcher"), m => Assert.True(m.transform.position.y == -2 && m.range != 5 && Mathf.Abs(m.range - 5) < 0.5f));
        var bat = Named(b, "FlyBat").Single();
        // Bats fly between heights -0.5 and 1.8.
        Assert.InRange(bat.transform.position.y, -0.5f, 1.8f);
        Assert.NotEqual(5f, bat.range);
    }

    [Fact]
    public void MonstersWalkUntilInRangeOfTheTowerThenBombHitOrHitTheKnightInFront()
    {
        var b = Fight(5);
        EngineHost.Run(2.1f);
        var (orc, archer) = (Named(b, "Orc").Single(), Named(b, "OrcArcher").Single());
        // A walking orc moves left at speed 1.
        Assert.Equal(new Vector2(-1, 0), orc.GetComponent<Rigidbody2D>().velocity);
        BattleScene.Place(orc.gameObject, Edge(b) + 1, -2);
        BattleScene.Place(archer.gameObject, Edge(b) + 3, -2);
        EngineHost.Run(0.3f);
        // Placed one unit past the edge, the orc stops within 0.3 seconds and attacks.
        Assert.Equal(Vector2.zero, orc.GetComponent<Rigidbody2D>().velocity);
        // One blow takes the tower bar from 1 to 0.95; the bomb carries 5 damage aimed at the
        // tower's position.
        Assert.Equal(0.95f, Fill(b));
        var bomb = b.Live<Projectile>("Bomb(Clone)").Single();
        Assert.Equal((5f, b.tower.position), (bomb._damage, bomb.targetPosition));

        // The knight is disabled so it does not act on its own, and is tagged TowerUnit on layer 9
        // with 30 health so monsters treat it as a target.
        var knight = Make.Node("Knight", null, typeof(BoxCollider2D), typeof(Small_Knight_Supporter)).GetComponent<Small_Knight_Supporter>();
        (knight.enabled, knight.tag, knight.gameObject.layer, knight.health) = (false, "TowerUnit", 9, 30);
        knight.healthBar = Make.Node("Bar", Make.Node("HP", knight.transform).transform);
        BattleScene.Place(knight.gameObject, Edge(b) + 5, -2).gameObject.Activate();
        EngineHost.Run(0.8f);
        // An orc 1.5 from the knight hits it for 5 and leaves the tower bar unchanged.
        BattleScene.Place(Named(b, "Orc").Single(m => m != orc).gameObject, Edge(b) + 6.5f, -2);
        EngineHost.Run(0.3f);
        Assert.Equal(25f, knight.health);
        Assert.Equal(0.95f, Fill(b));
        // This orc is killed two frames after placing, before its blow lands, and the bar stays at
        // 0.95.
        var dying = Add(b, 1); // killed while its blow waits out the attack delay
        EngineHost.Step(2);
        dying.Hit(1000, 2);
        EngineHost.Run(0.5f);
        Assert.Equal(0.95f, Fill(b));
    }

    [Fact]
    public void FlashMonstersBlinkLeftUntilInRange()
    {
        var b = Fight(0, MonsterController.MovePattern.Flash);
        // A flashing orc sits on layer 10.
        EngineHost.Run(0.5f);
        var orc = b.Monsters().Single();
        Assert.Equal(10, orc.gameObject.layer);
        EngineHost.Run(0.9f);
        // By 1.4 seconds it has blinked to x 3 and stands still.
        Assert.Equal((new Vector3(3, -2), Vector2.zero), (orc.transform.position, orc.GetComponent<Rigidbody2D>().velocity));
        BattleScene.Place(orc.gameObject, Edge(b) + 1, -2);
        EngineHost.Run(0.8f);
        // Once in range it goes back to layer 8 and hits the tower.
        Assert.Equal((8, 0.95f), (orc.gameObject.layer, Fill(b)));
    }

    [Fact]
    public void HitsShowLabelAndBarDeathPaysAndDropsAndLeavingTheMapCounts()
    {
        // Gold starts at 0 so the drop and reward can be checked.
        GameUtils.Gold = 0;
        var b = Fight(0);
        // The bounds object gets the game manager through its _gameManager field.
        var map = Make.Node("Bounds", null, typeof(BounderMap)).GetComponent<BounderMap>().Set("_gameManager", b.game);
        map.gameObject.Activate();
        EngineHost.Run(6.1f);
        var orcs = b.Monsters();
        orcs[0].armor = 50;
        // A hit of 60 against armor 50 shows the label 30, in yellow.
        orcs[0].Hit(60, 1, 20);
        var label = b.canvas.GetChild(0).GetComponent<Text>();
        Assert.Equal(("HpLabel(Clone)", "30", Color.yellow), (label.name, label.text, label.color));
        EngineHost.Run(0.3f);
        Assert.True(orcs[0].healthBar.transform.parent.gameObject.activeSelf);
        // The bar appears and its x scale drops to 0.7.
        Assert.Equal(0.7f, orcs[0].healthBar.transform.localScale.x, 3);

        // A fixed seed makes the drop roll the same on each run; with 9 it drops gold.
        Random.InitState(9); // the roll drops gold
        orcs[0].Hit(70, 2);
        EngineHost.Step();
        // A kill adds to the MonsterKilled count and reports kill progress.
        Assert.Equal(1, PlayerPrefs.GetInt("MonsterKilled"));
        Assert.Equal("ACHIEVEMENT_KILL_MONSTER_ID", Social.ProgressReports.Single().AchievementId);
        Assert.Equal("150", b.game.pointLabel.text);
        Assert.Single(b.Live<Item>("Gold(Clone)"));
        var rock = Make.Node("Rock", b.game.projectilePool, typeof(BoxCollider2D));
        // Leaving the bounds destroys a projectile and two monsters; the dead orc 0 stays until
        // its death ends two seconds later.
        foreach (var go in new[] { rock, orcs[1].gameObject, orcs[2].gameObject }) map.SendMessage("OnTriggerExit2D", go.GetComponent<Collider2D>());
        EngineHost.Step();
        Assert.True(rock == null && orcs[1] == null && orcs[2] == null && orcs[0] != null);
        // wave1 is off at this point and on again after the dead orc is gone.
        Assert.False(b.game.spawnerMonster.Find("wave1").gameObject.activeSelf);
        EngineHost.Run(2f);
        Assert.True(orcs[0] == null);
        // The points go from 150 to 250.
        Assert.Equal("250", b.game.pointLabel.text);
        Assert.True(b.game.spawnerMonster.Find("wave1").gameObject.activeSelf);

        b = Fight(9);
        // Up to 100 rounds of killing everything and waiting half a second, until a cave troll
        // appears.
        for (var i = 0; i < 100 && Named(b, "CaveTroll").Length == 0; i++)
        {
            foreach (var m in b.Monsters()) m.Hit(1000, 2);
            EngineHost.Run(0.5f);
        }
        var gold = b.game.goldRewarded;
        Named(b, "CaveTroll")[0].Hit(1000, 2);
        EngineHost.Run(2.1f);
        Assert.Contains(Social.ProgressReports, r => r.AchievementId == "ACHIEVEMENT_KILL_CAVE_TROLL_ID");
        // Killing the cave troll reports its achievement and adds 900 gold.
        Assert.Equal(gold + 900, b.game.goldRewarded);
    }

    [Fact]
    public void RoarMakesEveryMonsterStrongerAndFasterForFourSeconds()
    {
        var b = Quiet();
        // The orc 9 away is within the roaring boss's range of 10.
        var orc = Add(b, 9);
        var boss = Add(b, 3, Skill.Roar);
        EngineHost.Run(0.6f);
        // For four seconds damage rises from 5 to 6 and speed from 1 to 1.2, which shows in the
        // velocity.
        Assert.Equal((6, 6, 1.2f), (boss.maxDamage, orc.maxDamage, orc.Speed));
        Assert.Equal(new Vector2(-1.2f, 0), orc.GetComponent<Rigidbody2D>().velocity);
        EngineHost.Run(4f);
        Assert.Equal((5, 1f), (orc.maxDamage, orc.Speed));
    }

    [Fact]
    public void TossThrowsUpToThreeMonstersBehindItAtTheTower()
    {
        var b = Quiet();
        // The tossing boss stands at 4 with orcs at 1.5, 2, 2.5, 3 and 5.
        Add(b, 4, Skill.Toss);
        var orcs = new[] { 1.5f, 2, 2.5f, 3, 5 }.Select(x => Add(b, x)).ToArray();
        EngineHost.Run(0.8f);
        // By 0.8 seconds the orcs at 1.5, 2 and 2.5 are taken from the pool; those at 3 and 5
        // stay.
        Assert.Equal(new[] { true, true, true, false, false }, orcs.Select(m => m.transform.parent != b.game.monsterPool));
        EngineHost.Run(0.4f);
        // The thrown bomb flies left, towards the tower.
        Assert.True(b.Live<Projectile>("Bomb(Clone)").Single().core.GetComponent<Rigidbody2D>().velocity.x < 0);
        EngineHost.Run(0.6f);
        // The three come back into the pool with gravity 1 and land at one shared x.
        Assert.All(orcs, m => Assert.Equal(b.game.monsterPool, m.transform.parent));
        Assert.All(orcs.Take(3), m => Assert.Equal(1, m.GetComponent<Rigidbody2D>().gravityScale));
        Assert.Single(orcs.Take(3).Select(m => m.transform.position.x).Distinct());
    }

    [Fact]
    public void ShieldRisesAndFlareHealsMonstersNearby()
    {
        var b = Quiet();
        // The Shield and Flare skills use the inactive children made by Add.
        var shield = Add(b, 8, Skill.Shield).transform.Find("Shield");
        var flare = Add(b, 1, Skill.Flare).transform.Find("RecoveryHealth").gameObject;
        var (near, far) = (Add(b, 2), Add(b, 4));
        EngineHost.Step();
        // Health is lowered after one frame so healing can be measured.
        near.health = far.health = 90;
        EngineHost.Run(0.6f);
        // The flare at 1 heals the orc at 2 from 90 to 94.5 and leaves the orc at 4 at 90.
        Assert.Equal((true, 94.5f, 90f), (flare.activeSelf, near.health, far.health));
        EngineHost.Run(1f);
        // By 1.6 seconds the shield is at full scale and its boss is kinematic.
        Assert.Equal(Vector3.one, shield.localScale);
        Assert.True(shield.parent.GetComponent<Rigidbody2D>().isKinematic);
        EngineHost.Run(2f);
        // By 3.6 seconds the flare is off and near health has reached 100.
        Assert.Equal((false, 100f), (flare.activeSelf, near.health));
        EngineHost.Run(4.6f);
        // By 8.2 seconds the shield has shrunk back to zero.
        Assert.Equal(Vector3.zero, shield.localScale);
    }

    [Fact]
    public void ThrowingAndBulletFireTheBossBombAtTheTower()
    {
        var b = Quiet();
        var thrower = Add(b, 2, Skill.Throwing);
        Add(b, 6, Skill.Bullet);
        EngineHost.Run(0.3f);
        var bomb = b.Live<Projectile>("Bomb(Clone)").Single();
        // The thrown bomb carries 5 damage and flies along the line from the thrower to the tower.
        Assert.Equal(5f, bomb._damage);
        Assert.Equal(((Vector2)(b.tower.position - thrower.transform.position)).normalized, bomb.core.GetComponent<Rigidbody2D>().velocity.normalized);
        EngineHost.Run(1.2f);
        var rocket = b.Live<Projectile>("Bomb(Clone)").Last().core.GetComponent<Rigidbody2D>();
        // The bullet's rocket is kinematic at 1.5 seconds.
        Assert.True(rocket.isKinematic);
        EngineHost.Run(2f);
        // By 3.5 seconds it is no longer kinematic and flies left at 300 times the fixed step.
        Assert.Equal((false, new Vector2(-300 * Time.fixedDeltaTime, 0)), (rocket.isKinematic, rocket.velocity));
    }

    [Fact]
    public void FrostHungerStunsSupportersForTenSecondsAndHitsTheTower()
    {
        // The unlocked Revenant supporter shoots arrows, which the stun stops.
        var b = Quiet("Revenant");
        // A cooldown of 20 keeps the skill from firing a second time in this test.
        Add(b, 8, Skill.FrostHunger).cooldown = 20;
        EngineHost.Run(1.1f);
        var arrows = b.Live<Projectile>("Arrow(Clone)").Length;
        Assert.Equal(0.95f, Fill(b));
        var ice = b.Live<Transform>("IceBlast(Clone)").Single();
        // The ice blast sits on the first supporter's EffectPoint and the tower bar drops to 0.95.
        Assert.Equal(b.game.supporterArrays[0].transform.parent.Find("EffectPoint").position, ice.position);
        EngineHost.Run(9.8f);
        // No new arrows through 10.9 seconds; more by 11.4, and the blast is gone.
        Assert.Equal(arrows, b.Live<Projectile>("Arrow(Clone)").Length);
        EngineHost.Run(0.5f);
        Assert.True(b.Live<Projectile>("Arrow(Clone)").Length > arrows);
        Assert.True(ice == null);
    }
}
