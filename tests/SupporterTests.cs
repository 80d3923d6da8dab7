/*
 * Drives level 2 battles through the engine host to check each supporter's turn. Battle unlocks a
 * supporter, opens the level in the given scene and starts the fight. Tests then run simulated
 * time, move spawned monsters and read projectiles, bodies and health. Summon adds a tilted gate
 * without collider and a boss, then stops at the push.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SupporterTests : GameTest
{
    // Level 2 sends an Orc at once and every 3 s from x 8, out of range; the supporters' turns come every 2 s.
    private static BattleScene Battle(string supporter, string scene = "MainGame")
    {
        BattleScene.Unlock(supporter, "SUPPORTER");
        var battle = BattleScene.Open(2, scene);
        battle.Battle();
        return battle;
    }

    /// <summary>
    /// Expected launch velocity is the unit direction from the shooter to the target, times force,
    /// times the fixed step; a target straight below with force 1000 and a step of 0.02 gives (0,
    /// -20).
    /// </summary>
    private static Vector2 Aim(Vector3 target, Component from, float force) => (Vector2)(target - from.transform.position).normalized * force * Time.fixedDeltaTime;

    [Fact]
    public void RevenantShootsItsTurnAtTheNearestMonsterAfterItsCooldown()
    {
        var battle = Battle("Revenant");
        var revenant = battle.game.supporterArrays[0];
        Projectile[] Arrows() => battle.Live<Projectile>("Arrow(Clone)");
        EngineHost.Run(1.2f);
        var target = new Vector3(0, -2);
        battle.Monsters()[0].transform.position = target;
        // No arrow is out by 1.9 s. The run to 2.9 s covers the turn at 2 s, when the monster
        // already stands at the target, so both arrows aim there.
        EngineHost.Run(0.7f);
        Assert.Empty(Arrows());
        EngineHost.Run(1f);
        var arrows = Arrows();
        Assert.Equal(2, arrows.Length);
        Assert.All(arrows, a => Assert.Equal(target, a.targetPosition));
        Assert.All(arrows, a => Assert.Equal(30f, a._damage));
        Assert.Equal(Aim(target, revenant, 1000), arrows[0].core.GetComponent<Rigidbody2D>().velocity);

        // From 2.9 s to 7.9 s the turns at 4 and 6 s fall while stunned or after the started flag
        // is cleared, so the count must stay at two.
        revenant.Stun(true);
        EngineHost.Run(2.5f);
        revenant.Stun(false);
        battle.game._isStartedGame = false;
        EngineHost.Run(2.5f);
        Assert.Equal(2, Arrows().Length);
    }

    [Fact]
    public void FireMageThrowsAFireballAtTheNearestMonster()
    {
        var battle = Battle("Fire Mage");
        var mage = battle.game.supporterArrays[0];
        EngineHost.Run(3.1f);
        var monsters = battle.Monsters();
        // Orcs sent at 0 and 3 s both exist by 3.1 s; at the 4 s turn the one moved to x 0 must
        // win over the one at x 3.
        monsters[0].transform.position = new Vector3(3, -2);
        monsters[1].transform.position = new Vector3(0, -2);
        Assert.Empty(battle.Live<Projectile>("Fireball(Clone)"));
        EngineHost.Run(1.7f);
        var ball = Assert.Single(battle.Live<Projectile>("Fireball(Clone)"));
        Assert.Equal(new Vector3(0, -2), ball.targetPosition);
        Assert.Equal(30f, ball._damage);
        Assert.Equal(Aim(ball.targetPosition, mage, 300), ball.core.GetComponent<Rigidbody2D>().velocity);
    }

    /// <summary>Two monsters by the gate, the nearer a boss; runs to the push (when the smoke starts).</summary>
    private static BattleScene Summon(string scene)
    {
        var battle = Battle("Light Shield", scene);
        // The tilt and the disabled collider let later checks see the knight turn the gate back to
        // 0 and re-enable it.
        battle.game.gate.transform.eulerAngles = new Vector3(0, 0, 75);
        battle.game.gate.GetComponent<BoxCollider2D>().enabled = false;
        EngineHost.Run(3.1f);
        var monsters = battle.Monsters();
        monsters[0].transform.position = new Vector3(2, -2);
        monsters[1].transform.position = new Vector3(1, -2);
        monsters[1]._isBoss = true;
        while (!battle.game.smokeParticle.isPlaying) EngineHost.Step();
        return battle;
    }

    [Fact]
    public void KnightOpensTheGatePushesMonstersBackAndSummonsKnights()
    {
        var battle = Summon("MainGame");
        var monsters = battle.Monsters();
        // The farther monster gets the push added to its walk speed of -1, so with a step of 0.02
        // its x velocity is 19, while the boss keeps -1.
        Assert.Equal(-1 + 1000 * Time.fixedDeltaTime, monsters[0].GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal(-1f, monsters[1].GetComponent<Rigidbody2D>().velocity.x);
        Assert.True(battle.game.gate.GetComponent<BoxCollider2D>().enabled);
        EngineHost.Run(0.8f);
        Assert.Equal(0f, battle.game.gate.transform.rotation.z, 3);
        var knight = Assert.Single(battle.Live<Small_Knight_Supporter>("SmallKnight(Clone)"));
        Assert.Equal(30f, knight.damage);
        Assert.Equal(Vector3.one * 0.5f, knight.transform.localScale);
        Assert.Equal(battle.game.summonPoint.position, knight.transform.position);

        battle = Summon("MainGame_Hell");
        battle.game._isStartedGame = false; // no later summon
        EngineHost.Run(0.8f);
        Assert.Equal(3f, battle.game.gate.transform.position.y, 3);
        EngineHost.Run(4);
        Assert.Equal(0f, battle.game.gate.transform.position.y, 3);
    }

    [Fact]
    public void SmallKnightRunsStopsByAMonsterHitsItEachCycleAndDies()
    {
        var battle = Summon("MainGame");
        EngineHost.Run(0.3f);
        var knight = Assert.Single(battle.Live<Small_Knight_Supporter>("SmallKnight(Clone)"));
        var body = knight.GetComponent<Rigidbody2D>();
        var boss = battle.Monsters()[1];
        foreach (var m in battle.Monsters()) m.range = 0;
        Assert.Equal(new Vector2(1, 0), body.velocity);
        // The boss stands at x 1. From x -0.2 the knight keeps running, and from x 0 it stops and
        // turns kinematic, so its reach lies between 1 and 1.2.
        knight.transform.position = new Vector3(-0.2f, -2);
        EngineHost.Step();
        Assert.Equal(new Vector2(1, 0), body.velocity);
        knight.transform.position = new Vector3(0, -2);
        EngineHost.Step();
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.True(body.isKinematic);
        // Each hit takes 30, the knight's damage: 70, then 40, then 10 after leaving and returning
        // starts a fresh loop.
        EngineHost.Run(0.55f);
        Assert.Equal(70f, boss.health);
        EngineHost.Run(1f);
        Assert.Equal(40f, boss.health);
        knight.transform.position = new Vector3(-0.2f, -2); // out of reach and back: one attack loop
        EngineHost.Step();
        knight.transform.position = new Vector3(0, -2);
        EngineHost.Run(1f);
        Assert.Equal(10f, boss.health);

        // Two hits of 10 leave a third of the bar, so the knight holds 30 health, and each hit
        // puts a label reading 10 on the canvas; the third hit kills it.
        knight.Hit(10);
        EngineHost.Run(0.6f);
        knight.Hit(10);
        EngineHost.Run(0.6f);
        Assert.Equal(2, battle.Live<Text>("HpLabel(Clone)").Count(t => t.text == "10" && t.transform.parent == battle.canvas));
        Assert.Equal(1 / 3f, knight.healthBar.transform.localScale.x, 3);
        knight.Hit(10);
        Assert.False(knight.GetComponent<BoxCollider2D>().enabled);
        Assert.Contains("isDead", knight.GetComponent<Animator>().Triggers);
        Assert.False(knight.healthBar.transform.parent.gameObject.activeSelf);
        EngineHost.Run(2.6f);
        Assert.True(knight == null);
    }
}
