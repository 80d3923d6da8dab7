/*
 * Drives battles through the scene helpers to check how shots, their cores and the effects they
 * leave hurt monsters, the tower and its units. Fight opens a battle, optionally with one cannon,
 * Mon adds orcs at chosen x positions, Fire shoots and moves the newest core onto a target, and
 * Hit delivers a collision by message instead of through physics. Each test then steps or runs
 * engine time and compares health, positions, colours and lifetimes with fixed values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Without a cannon name, Battle gets an empty key list and ChangeCanon is skipped. With a
    /// name, the key is taken before Unlock and is passed to Battle and then to ChangeCanon with 1.
    /// The 0.1 seconds let the new scene settle.
    /// </summary>
    static BattleScene Fight(string canon = null)
    {
        var key = canon == null ? null : BattleScene.Key(canon);
        if (canon != null) BattleScene.Unlock(canon);
        var b = BattleScene.Open(3);
        b.Battle(key == null ? new string[0] : new[] { key });
        if (key != null) b.game.ChangeCanon(key, 1);
        EngineHost.Run(0.1f);
        return b;
    }

    static CanonController Canon(BattleScene b) => b.game.canonKeeper.GetComponentInChildren<CanonController>();

    static GameObject Fire(BattleScene b, Component at)
    {
        // A pointer release fires. The last Projectile that FindObjectsOfType returns is taken as
        // the new shot, and its core is moved onto the target so that a later Hit lands there.
        b.game.OnPointerUp();
        var core = Object.FindObjectsOfType<Projectile>().Last().core;
        core.transform.position = at.transform.position;
        return core;
    }

    /// <summary>
    /// Calls OnCollisionEnter2D with a collision built from the other component's Collider2D, so
    /// the hit happens at once without a physics step.
    /// </summary>
    static void Hit(GameObject shot, Component other) => shot.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<Collider2D>()));

    static MonsterController Mon(BattleScene b, float x)
    {
        // Copies the MonsterController on the first child of the Orc prefab into the monster pool,
        // links it to the game and places it at height -2.
        var m = Object.Instantiate(Resources.Load<GameObject>("Monster/Orc").transform.GetChild(0).GetComponent<MonsterController>(), b.game.monsterPool);
        m.gameManager = b.game;
        m.transform.position = new Vector3(x, -2);
        m.gameObject.SetActive(true);
        return m;
    }

    static Projectile Shot(float damage, float crit, int type)
    {
        // Gives a bare shot its damage, crit and type directly, for tests that need a shot without
        // a cannon.
        var s = BattleScene.Shot("S", null);
        s.SetInfo(damage, crit, 10, type);
        s.gameObject.Activate();
        return s;
    }

    [Fact]
    public void ShotExplodesAndHitsMonstersInItsAreaThroughResistance()
    {
        var b = Fight();
        var orc = Assert.Single(b.Monsters());
        var near = Mon(b, 8.5f);
        var far = Mon(b, 10);
        orc.magicResits = 50;
        var core = Fire(b, orc);
        Hit(core, orc);
        // The struck orc has 50 magic resistance and loses 10 of its 100. The orc at 8.5, inside
        // the blast, loses 20, and the one at 10 loses nothing.
        Assert.Equal(90f, orc.health);
        Assert.Equal(80f, near.health);
        Assert.Equal(100f, far.health);
        Assert.Equal(orc.transform.position, Assert.Single(b.Live<Transform>("Explosion(Clone)")).position);
        // Unity destroys objects at the end of a frame, so the core compares equal to null only
        // after a step.
        EngineHost.Step();
        Assert.True(core == null);
    }

    [Fact]
    public void CritDoublesOnTheShotAndIsHalfMoreOnTheCoreThroughArmourOrAsTrueDamage()
    {
        var b = Fight();
        var m = Mon(b, 2);
        m.armor = 50;
        m.magicResits = 100;
        // Type 1 with 100 crit: 80 fits 20 doubled to 40, then halved by 50 armour.
        Hit(Shot(20, 100, 1).gameObject, m);
        Assert.Equal(80f, m.health);
        var core = Shot(20, 100, 2).core;
        core.transform.position = m.transform.position;
        // Type 2 core: the drop from 80 to 50 fits 20 raised by half to 30, with the 100 magic
        // resistance ignored.
        Hit(core, m);
        Assert.Equal(50f, m.health);
    }

    [Fact]
    public void AreaShotWithoutEffectHitsTheNearestFullAndTheRestHalf()
    {
        var b = Fight("Triple Cannon");
        var a = Mon(b, 2);
        var c = Mon(b, 2.6f);
        // The struck orc falls to 50, and its neighbour 0.6 units away loses half as much, ending
        // at 75.
        Hit(Fire(b, a), a);
        Assert.Equal(50f, a.health);
        Assert.Equal(75f, c.health);
    }

    [Fact]
    public void MonsterShotsHitTheTowerAndItsUnitsAndLieSpent_DeleBulletGoesOnFirstHit()
    {
        var b = Fight();
        ProjectileDetectCollision Bomb()
        {
            var s = BattleScene.Shot("Bomb", null);
            s._damage = 7;
            var d = s.core.GetComponent<ProjectileDetectCollision>().Set("_selfDestroyed", false);
            d.gameManager = b.game;
            s.gameObject.Activate();
            EngineHost.Step();
            return d;
        }
        var bomb = Bomb();
        Hit(bomb.gameObject, b.tower);
        // After 7 damage the tower's bar reads 0.93. The spent bomb turns kinematic, its detector
        // is disabled and it moves to layer 10.
        Assert.Equal(0.93f, b.game.myHealthBar.fillAmount, 4);
        var body = bomb.GetComponent<Rigidbody2D>();
        Assert.True(body.isKinematic && !bomb.enabled && bomb.gameObject.layer == 10);

        var knight = Object.Instantiate(Resources.Load<GameObject>("Sup/LightShield").transform.Find("LightShield/SmallKnight").gameObject).GetComponent<Small_Knight_Supporter>();
        knight.gameObject.Activate();
        bomb = Bomb();
        Hit(bomb.gameObject, knight);
        // On a knight the bomb leaves 23 health and stays alive with a non-kinematic body.
        Assert.Equal(23f, knight.health);
        Assert.False(bomb.GetComponent<Rigidbody2D>().isKinematic);
        Assert.True(bomb != null);

        var dele = Make.Node("Dele", null, typeof(DeleBullet)).Activate();
        Hit(dele, b.tower);
        EngineHost.Step();
        Assert.True(dele == null);
    }

    [Fact]
    public void IceShotHitsMagicallySlowsAndTintsForThreeSeconds()
    {
        var b = Fight("Ice Cannon");
        var m = Mon(b, 2);
        m.magicResits = 50;
        m.armor = 100;
        Hit(Fire(b, m), m);
        // Even with 50 magic resistance and 100 armour the ice shot leaves 88. Slow, tint and
        // IceEffect appear after one step and clear after 3.1 seconds.
        Assert.Equal(88f, m.health, 3);
        EngineHost.Step();
        var tint = m.coreAnim.GetComponent<SpriteRenderer>();
        Assert.Equal(0.5f, m.Speed);
        Assert.Equal(new Color(0.25f, 0.9f, 1, 0.9f), tint.color);
        Assert.Contains(m.transform.Cast<Transform>(), t => t.name == "IceEffect(Clone)");
        EngineHost.Run(3.1f);
        Assert.Equal(1f, m.Speed);
        Assert.Equal(Color.white, tint.color);
    }

    [Fact]
    public void BurnTicksThreeTimesAndToxicFour()
    {
        var b = Fight();
        var canon = Canon(b);
        var burnt = Mon(b, 2);
        var poisoned = Mon(b, 4);
        // Burn (type 2) hits 10 at once and then 6 per tick for three ticks, going 90, 84, 72.
        // Toxic (type 6) hits nothing at once and then 4 per tick for four ticks, down to 84.
        canon.AddEffect(burnt, Vector3.zero, 10, 2, 10);
        canon.AddEffect(poisoned, Vector3.zero, 10, 6, 10);
        Assert.Equal(90f, burnt.health);
        Assert.Equal(100f, poisoned.health);
        EngineHost.Run(1.1f);
        Assert.Equal(84f, burnt.health);
        Assert.Equal(96f, poisoned.health);
        EngineHost.Run(7);
        Assert.Equal(72f, burnt.health);
        Assert.Equal(84f, poisoned.health);
        // Once the runs have ended, reapplying starts them afresh: 72 minus 10 minus 6 gives 56,
        // and 84 minus 4 gives 80.
        canon.AddEffect(burnt, Vector3.zero, 10, 2, 10);
        canon.AddEffect(poisoned, Vector3.zero, 10, 6, 10);
        EngineHost.Run(1.1f);
        Assert.Equal((56f, 80f), (burnt.health, poisoned.health));
    }

    [Fact]
    public void MagnetPullsToTheHitPointBeyondTwoAndAHalfUnitsButNotBosses()
    {
        var b = Fight();
        var canon = Canon(b);
        var m = Mon(b, 4);
        var boss = Mon(b, 5);
        boss._isBoss = true;
        var near = Mon(b, 0);
        var p = new Vector3(2, -2);
        // The orc at 4 and the boss both take 10, but only the orc is pulled to the hit point at x
        // 2. The orc whose hit point lies one unit right of the cannon is neither moved nor
        // damaged.
        canon.AddEffect(m, p, 10, 4, 10);
        canon.AddEffect(boss, p, 10, 4, 10);
        canon.AddEffect(near, canon.transform.position + Vector3.right, 10, 4, 10);
        EngineHost.Run(1.1f);
        Assert.Equal(2f, m.transform.position.x, 3);
        Assert.Equal(5f, boss.transform.position.x);
        Assert.Equal(new[] { 90f, 90f, 100f }, new[] { m.health, boss.health, near.health });
        Assert.Equal(0f, near.transform.position.x);
    }

    [Fact]
    public void NuclearShotDarkensHoldsThenShakesAndDealsTrueDamage()
    {
        var b = Fight("Nuclear Cannon");
        var m = Mon(b, 2);
        m.armor = m.magicResits = 100;
        var core = Fire(b, m);
        var body = core.GetComponent<Rigidbody2D>();
        var bg = b.game.background.GetComponent<SpriteRenderer>();
        // At 1.1 seconds the background is black and the core is held kinematic. It is released
        // 1.5 seconds later.
        EngineHost.Run(1.1f);
        Assert.Equal(Color.black, bg.color);
        Assert.True(body.isKinematic);
        EngineHost.Run(1.5f);
        Assert.False(body.isKinematic);
        Hit(core, m);
        // Full armour and resistance leave the 10 damage intact. The next step tilts the camera,
        // and 0.6 seconds later the colour and rotation are restored.
        Assert.Equal(90f, m.health);
        EngineHost.Step();
        Assert.NotEqual(Vector3.zero, Camera.main.transform.eulerAngles);
        EngineHost.Run(0.6f);
        Assert.Equal(Color.white, bg.color);
        Assert.Equal(Quaternion.identity, Camera.main.transform.rotation);
    }

    [Fact]
    public void RollingShotLandsTwiceAndItsLandingEffectReachesAMonster()
    {
        var b = Fight("Rolling Cannon");
        var under = Mon(b, 0.5f);
        var m = Mon(b, 3);
        m.armor = 50;
        m.magicResits = 100;
        // A collider tagged Land at y -3 acts as the ground, and the core is set just above it, at
        // (0, -2), next to the orc at x 0.5.
        var land = BattleScene.Place(new GameObject("Land", typeof(BoxCollider2D)), 0, -3).GetComponent<BoxCollider2D>();
        land.tag = "Land";
        var core = Fire(b, under);
        core.transform.position = new Vector3(0, -2);
        Hit(core, land);
        // The first landing takes the orc from 100 to 10 and the core survives. The second landing
        // removes the core.
        Assert.Equal(10f, under.health);
        EngineHost.Step();
        Assert.True(core != null);
        Hit(core, land);
        EngineHost.Step();
        Assert.True(core == null);
        var effect = b.Live<EffectOnLand>("Explosion(Clone)")[0];
        // The leftover explosion is triggered on the orc with 50 armour and 100 resistance, which
        // still falls to 55 and is marked _isTriggerEffect.
        effect.SendMessage("OnTriggerEnter2D", m.GetComponent<Collider2D>());
        Assert.Equal(55f, m.health);
        Assert.True(m._isTriggerEffect);
    }
}
