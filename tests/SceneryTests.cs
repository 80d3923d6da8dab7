/*
 * Builds scenery objects by hand with Make.Node and field Set calls and runs them through the
 * engine host: the cloud spawner, the first-monster tutorial hand, the whale's hide transition,
 * and the camera's image effect with its aberration fade. HideState narrows WhaleTransition to the
 * whaleHide state before the whale test adds it to its animator.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneryTests : GameTest
{
    [Fact]
    public void ACloudDriftsInEveryEightSeconds()
    {
        // The prefab's renderer starts disabled so the test can see the spawner enable it.
        var cloud = EngineHost.MakePrefab(Make.Node("Cloud", null, typeof(SpriteRenderer), typeof(Rigidbody2D)));
        cloud.GetComponent<SpriteRenderer>().enabled = false;
        var spawner = Make.Node("Clouds", null, typeof(CloundSpawner)).GetComponent<CloundSpawner>();
        spawner.cam = Make.Node("Camera", null, typeof(Camera)).Activate().GetComponent<Camera>();
        spawner.cloundPrefabs = cloud;
        spawner.cloudSpriteArrays = new[] { new Sprite(), new Sprite() };
        // The spawner's x 9 and z 1 are kept by each cloud it makes.
        spawner.transform.position = new Vector3(9, 0, 1);
        spawner.gameObject.Activate();
        EngineHost.Step();
        SpriteRenderer[] Clouds() => Object.FindObjectsOfType<SpriteRenderer>();
        var made = Assert.Single(Clouds());
        // The band: 60% to 90% of the screen's height, y 1 to 4 for a camera at the origin.
        Assert.InRange(made.transform.position.y, 1f, 4f);
        Assert.Equal(new Vector3(9, made.transform.position.y, 1), made.transform.position);
        Assert.True(made.enabled);
        Assert.Contains(made.sprite, spawner.cloudSpriteArrays);
        // Clouds drift left at 10 to 20 times the fixed step.
        Assert.InRange(made.GetComponent<Rigidbody2D>().velocity.x, -20 * Time.fixedDeltaTime, -10 * Time.fixedDeltaTime);
        // The second cloud comes between 7.9 and 8.1 seconds after the first.
        EngineHost.Run(7.9f);
        Assert.Single(Clouds());
        EngineHost.Run(0.2f);
        Assert.Equal(2, Clouds().Length);
    }

    [Fact]
    public void TheFirstMonstersHandShowsOnceHoversOverItAndGoesOnTap()
    {
        // Hand finds the tutorial hand for the FirstKilled key, or null when none is shown.
        TutoriolHand Hand() => Object.FindObjectsOfType<TutoriolHand>().SingleOrDefault(h => h.key == "FirstKilled");
        var battle = BattleScene.Open(3);
        battle.Battle();
        EngineHost.Run(0.1f);
        var hand = Hand();
        var monster = battle.Monsters()[0].transform;
        // The hand sits one unit above the first monster and follows it each frame.
        Assert.Equal(monster.position + Vector3.up, hand.transform.position);
        monster.position = new Vector3(3, -2);
        EngineHost.Step();
        Assert.Equal(new Vector3(3, -1), hand.transform.position);
        hand.OnClickTut();
        EngineHost.Step();
        // Tapping destroys the hand; a second battle shows none, so it appears only once.
        Assert.True(hand == null);

        battle = BattleScene.Open(3);
        battle.Battle();
        EngineHost.Run(0.1f);
        Assert.Null(Hand());
    }

    /// <summary>The transition as the whale's controller holds it: on its hiding state only.</summary>
    private class HideState : WhaleTransition
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Only the whaleHide state reaches the base transition.
            if (stateInfo.IsName("whaleHide")) base.OnStateEnter(animator, stateInfo, layerIndex);
        }
    }

    [Fact]
    public void TheWhaleHidesWaitsAndDivesAgainAtAStoredPlace()
    {
        var go = Make.Node("Whale", null, typeof(Image), typeof(Animator), typeof(Whale));
        var image = go.GetComponent<Image>();
        var whale = go.GetComponent<Whale>().Set("image", image);
        var animator = go.GetComponent<Animator>();
        // HideState is added as an animator behaviour, so playing whaleHide runs it.
        animator.AddBehaviour(ScriptableObject.CreateInstance<HideState>());
        go.Activate();
        var places = new[] { new Vector3(1, 2), new Vector3(-3, 1) };
        foreach (var place in places)
        {
            go.transform.localPosition = place;
            // Each call stores the current local position as a place the whale can come back at.
            whale.AddCurrentPosition();
        }
        go.transform.localPosition = new Vector3(0, 5);
        animator.Play("whaleHide");
        // Hiding disables the image at once.
        Assert.False(image.enabled);
        EngineHost.Run(4.9f);
        Assert.False(image.enabled);
        // The image comes back between 4.9 and 5.1 seconds, at one of the stored places, with the
        // animator in whaleDive.
        EngineHost.Run(0.2f);
        Assert.True(image.enabled);
        Assert.Contains(go.transform.localPosition, places);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("whaleDive"));
    }

    [Fact]
    public void TheImageEffectBlitsThroughItsMaterialAndTheAberrationFades()
    {
        var go = Make.Node("Camera", null, typeof(Camera), typeof(CustomImageEffect), typeof(MapAberration)).Activate();
        var camera = go.GetComponent<Camera>();
        // Without a material the effect draws nothing.
        camera.Render();
        Assert.Empty(Graphics.Blits);
        var material = go.GetComponent<CustomImageEffect>().EffectMaterial = new Material();
        camera.Render();
        // With a material set, each render blits exactly once through it.
        Assert.Same(material, Assert.Single(Graphics.Blits));

        var aberration = go.GetComponent<MapAberration>();
        Assert.Equal(1f, aberration.intensity);
        EngineHost.Run(0.45f);
        // The aberration holds at 1 for at least 0.45 seconds, is partway at 1.45 and reaches 0 by
        // 2.65.
        Assert.Equal(1f, aberration.intensity);
        EngineHost.Run(1f);
        Assert.InRange(aberration.intensity, 0.01f, 0.99f);
        EngineHost.Run(1.2f);
        Assert.Equal(0f, aberration.intensity);
    }
}
