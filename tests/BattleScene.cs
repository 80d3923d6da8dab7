/*
 * Builds a battle scene entirely in code so that tests can open any level without a scene file.
 * Open registers a builder under the scene name with EngineHost, opens that scene and steps one
 * frame. The builder runs during that open and returns the handles the tests use. Build first
 * registers the Resources prefabs: a spawner for each monster type, one root per cannon, one root
 * per supporter, the tutorial hand and the effects. It then creates the camera holding the
 * GameManager, the world objects and the canvas UI, wires them into GameManager and
 * PickCanonManager fields, and activates the three roots last. Canons, Types and the built cannon
 * data array share one index, so their orders must stay aligned.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Type = CanonController.ProjectileType;

/// <summary>
/// What a battle scene file (MainGame and its themed copies) holds, and the prefabs that the battle
/// loads from Resources: monster spawners, cannons, supporters, the tutorial hand and the effects.
/// </summary>
public class BattleScene
{
    /// <summary>In the order of GameManager.canonDataArrays, which UnLockItem indexes.</summary>
    public static readonly string[] Canons = { "Nuclear Cannon", "Steel Cannon", "Ice Cannon", "Fire Cannon", "Triple Cannon", "Toxic Cannon", "Magnet Cannon", "Sunray Cannon", "Rolling Cannon" };
    /// <summary>
    /// Index-aligned with Canons: Types[i] is the projectile of Canons[i]. Build uses it for the
    /// pooled projectile templates and RegisterPrefabs uses it for each cannon's projectileType, so
    /// reordering one array without the other mismatches cannons and shots.
    /// </summary>
    private static readonly Type[] Types = { Type.NuclearProjectile, Type.NormalProjectile, Type.IceProjectile, Type.FireProjectile, Type.TripleProjectile, Type.ToxicProjectile, Type.MagnetProjectile, Type.SunrayProjectile, Type.RollingProjectile };
    /// <summary>
    /// Key strips the spaces from these names to name the tower's "Sup_" points and the "Sup/"
    /// prefab paths, and this order becomes the index of supporterDataArrays (index 2 is Revenant).
    /// </summary>
    public static readonly string[] Supporters = { "Fire Mage", "Light Shield", "Revenant" };
    /// <summary>
    /// Each name becomes one inactive Item template whose itemID is its index here. The battle
    /// narrows the list by this order, for example to "FireCannon", "Gold", "HP" when Fire Cannon
    /// is picked.
    /// </summary>
    public static readonly string[] Items = { "FireCannon", "Gold", "HP", "IceCannon", "SunrayCannon", "MagnetCannon", "NuclearCannon", "ToxicCannon", "RollingCannon" };

    /// <summary>
    /// Handles filled in by Build so that tests can reach the scene's GameManager, cannon picker,
    /// canvas and tower without searching for them.
    /// </summary>
    public GameManager game;
    public PickCanonManager pick;
    public Transform canvas, tower;

    /// <summary>Opens a level's scene as the loading screen would, and runs its first frame.</summary>
    public static BattleScene Open(int level, string scene = "MainGame")
    {
        // Level is static, so it is set before the scene opens; the builder and the first frame
        // both run inside the calls below.
        GameManager.Level = level;
        // Music is started only when no MusicManager exists yet, so opening several scenes in one
        // test reuses the same instance.
        if (MusicManager.instance == null) StartSceneHost.Music();
        BattleScene battle = null;
        // The lambda captures battle and assigns it only when EngineHost invokes the builder while
        // opening the scene. It also replaces any builder an earlier Open stored under the same
        // scene name.
        EngineHost.SceneBuilders[scene] = () => battle = Build();
        EngineHost.OpenScene(scene);
        // One frame runs the level start, such as reading the waves and making their spawners,
        // before the caller sees the scene.
        EngineHost.Step();
        return battle;
    }

    /// <summary>
    /// The key keeps the display name's spaces, for example "CANON" + "Ice Cannon" gives "CANONIce
    /// Cannon". Supporters pass the "SUPPORTER" prefix.
    /// </summary>
    public static void Unlock(string data, string prefix = "CANON") => PlayerPrefs.SetInt(prefix + data, 0);

    /// <summary>
    /// Turns a display name into the name used for prefab paths, nodes and grid cells, for example
    /// "Ice Cannon" gives "IceCannon".
    /// </summary>
    public static string Key(string name) => name.Replace(" ", "");

    /// <summary>Picks the cannons into the free slots and presses Battle.</summary>
    public void Battle(params string[] canons)
    {
        // Each name must match a grid cell's name, such as "IceCannon". After the first frame the
        // cells carry the keys of the unlocked cannons, and a name that matches no cell makes Find
        // return null.
        foreach (var canon in canons) pick.canonGrid.Find(canon).GetComponent<Button>().onClick.Invoke();
        pick.OnClickBattle();
        // The step runs the frame after the Battle press, where the battle-start work such as
        // placing the cannon and starting the first wave takes place.
        EngineHost.Step();
    }

    /// <summary>A mouse press on the world point in the next frame.</summary>
    public static void Tap(Vector3 world)
    {
        // World units per pixel for an orthographic camera, whose view height is twice
        // orthographicSize. With size 5 and a 1000-pixel screen this gives 0.01, so world (1, 2)
        // maps to pixel (100 + width/2, 700). The world origin is taken as the screen centre.
        var unit = Camera.main.orthographicSize * 2 / Screen.height;
        EngineHost.Click(new Vector3(world.x / unit + Screen.width / 2f, world.y / unit + Screen.height / 2f));
    }

    /// <summary>
    /// Matches exact names, so clones must be asked for with their suffix, as in
    /// "NormalProjectile(Clone)". FindObjectsOfType only returns active objects.
    /// </summary>
    public T[] Live<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Where(c => c.name == name).ToArray();

    /// <summary>
    /// Monsters are read as the children of monsterPool. A child without a MonsterController gives
    /// a null entry.
    /// </summary>
    public MonsterController[] Monsters() => game.monsterPool.Cast<Transform>().Select(t => t.GetComponent<MonsterController>()).ToArray();

    /// <summary>
    /// The cannon data is made first because RegisterPrefabs stores each CanonData on its cannon
    /// prefab, and the same array later becomes game.canonDataArrays.
    /// </summary>
    private static BattleScene Build()
    {
        var battle = new BattleScene();
        // Each cannon gets three levels, n = 1 to 3, with goldCost 100n, cap 5 and a fixed damage
        // of 10 + 10i. Steel Cannon (i = 1) therefore deals 20 and Sunray Cannon (i = 7) deals 80,
        // the values the tests assert.
        var canons = Canons.Select((name, i) => Data<CanonData, CanonStatData>(name, n => new CanonStatData
        {
            goldCost = 100 * n, cap = 5, minDamage = 10 + 10 * i, maxDamage = 10 + 10 * i, aoeRange = 10, critRate = 0
        }, name == "Steel Cannon" ? 0 : -1)).ToArray();
        RegisterPrefabs(canons);
        // The MainCamera tag lets Camera.main, which Tap relies on, find this camera.
        var cameraObject = Make.Node("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(GameManager));
        cameraObject.tag = "MainCamera";
        var game = battle.game = cameraObject.GetComponent<GameManager>();

        var world = Make.Node("World", null).transform;
        var towerObject = Make.Node("Tower", world, typeof(BoxCollider2D), typeof(Animator));
        towerObject.tag = "Tower";
        towerObject.layer = 9;
        towerObject.GetComponent<BoxCollider2D>().size = new Vector2(2, 6);
        battle.tower = game.towerTransform = towerObject.transform;
        game.towerAnimator = towerObject.GetComponent<Animator>();
        // Adds one empty "Sup_" point per supporter under the tower; a placed supporter takes the
        // local position of its point.
        foreach (var s in Supporters) Make.Node("Sup_" + Key(s), game.towerTransform);
        game.towerTargetPoint = Place(Make.Node("TargetPoint", world), -7, -2);
        game.forestTrans = Make.Node("Forest", world).transform;
        game.spawnerMonster = Make.Node("Spawners", world).transform;
        game.monsterPool = Make.Node("Monsters", world).transform;
        // Anything placed in the keeper comes after these fixed children, so the tests read a
        // spawned cannon as the keeper's last child.
        game.canonKeeper = Place(Make.Node("CanonKeeper", world), -7, -1);
        Make.Node("Reloader", game.canonKeeper, typeof(Animator));
        Make.Node("Hand", Make.Node("Canon_Controller", game.canonKeeper).transform);
        Make.Node("Canon_Fire_Effect", game.canonKeeper).SetActive(false);
        game.projectilePool = Make.Node("Projectiles", world).transform;
        // Adds one inactive projectile template per cannon type, named after its type (for example
        // "NormalProjectile"). Only the triple shot is marked areaSplit.
        for (var i = 0; i < Canons.Length; i++)
        {
            var type = Types[i];
            Shot(type.ToString(), game.projectilePool, Effect(type), type == Type.TripleProjectile);
        }
        game.gate = Make.Node("Gate", world, typeof(BoxCollider2D));
        game.summonPoint = Place(Make.Node("SummonPoint", world), -6, -2);
        // The flying monster bounds go from top-left (-2, 4) to bottom-right (6, 0).
        game.boundersForFlyMonster = new[] { Place(Make.Node("TopLeft", world), -2, 4).gameObject, Place(Make.Node("BottomRight", world), 6, 0).gameObject };
        game.healthFx = Hidden("HealthFx", world);
        game.smokeParticle = Make.Node("Smoke", world, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        game.background = Make.Node("Background", world, typeof(SpriteRenderer));
        // The trajectory dot prefab; the battle clones it as "Point(Clone)".
        game.TrajectoryPointPrefeb = EngineHost.MakePrefab(Make.Node("Point", null, typeof(SpriteRenderer)));
        var items = Make.Node("Items", world).transform;
        // Every item template starts inactive on layer 10, and its id is its index in Items.
        game.itemList = Items.Select((name, id) =>
        {
            var item = Make.Node(name, items, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(Item)).GetComponent<Item>();
            item.gameObject.SetActive(false);
            item.gameObject.layer = 10;
            item.itemID = id;
            item.itemName = name;
            return item;
        }).ToList();

        var canvasObject = Make.Node("Canvas", null);
        var canvas = battle.canvas = canvasObject.transform;
        game.hpLabel = Make.Node("HpLabel", canvas, typeof(Text));
        game.hpLabel.SetActive(false);
        game.pausePanel = Hidden("PausePanel", canvas);
        Make.Node("Board", game.pausePanel.transform);
        game.shootButton = Hidden("Shoot", canvas);
        game.outOfAmmoLabel = Hidden("OutOfAmmo", Make.Node("Labels", canvas).transform);
        game.waveBarSlider = Make.Child<Slider>(canvas, "WaveBar");
        game.pointLabel = Make.Child<Text>(canvas, "Point");
        game.levelLabel = Make.Child<Text>(canvas, "Level");
        game.myHealthBar = Make.Child<Image>(canvas, "HealthBar");
        game.musicSliderBar = Make.Child<Slider>(canvas, "MusicSlider");
        game.soundEffectSliderBar = Make.Child<Slider>(canvas, "SoundSlider");
        // Both volume sliders run from -80 to 0.
        game.musicSliderBar.minValue = game.soundEffectSliderBar.minValue = -80;
        game.musicSliderBar.maxValue = game.soundEffectSliderBar.maxValue = 0;
        game.angleAnim = Make.Child<Animator>(canvas, "Angle");
        // At the start, slot 0 holds 1 shot and the other two slots hold none; picking a cannon
        // later fills its slot up to the cannon's cap.
        game.canonBulletArrays = new[] { 1, 0, 0 };

        // The tests look up the result panel's layout by path (Board/Mainboard/Point, Next and
        // Image; Smallboard/Text and Stars/StarN/On), so these names must stay.
        game.resultPanel = Hidden("Result", canvas);
        var board = Make.Node("Board", game.resultPanel.transform).transform;
        var main = Make.Node("Mainboard", board).transform;
        Make.Child<Text>(main, "Point");
        Make.Child<Button>(main, "Next");
        Make.Node("Image", main);
        var small = Make.Node("Smallboard", board).transform;
        Make.Node("Text", small);
        var stars = Make.Node("Stars", small).transform;
        for (var i = 0; i < 3; i++) Hidden("On", Make.Node("Star" + i, stars).transform);
        board.gameObject.SetActive(false);
        game.skeletonResultAnim = Make.Node("ResultAnim", canvas, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        game.skeletonResultAnim.gameObject.SetActive(false);
        game.unlockedPanel = Hidden("Unlocked", canvas);
        game.unlockedPanel.AddComponent<Animator>();
        Make.Child<Image>(Make.Node("Image", game.unlockedPanel.transform).transform, "Icon");
        Make.Child<Text>(game.unlockedPanel.transform, "Text");
        // This panel is assigned through Set by name rather than through a field.
        game.Set("endAllLevelPanel", Hidden("EndAll", canvas));

        var ads = Make.Node("Ads", canvas, typeof(UnityAdsRewardVideos)).GetComponent<UnityAdsRewardVideos>();
        ads.gman = game;
        // The ads loading panel's first child is the Text that shows the ad status, such as
        // "Network Error !".
        ads._loadingAdsPanel = Hidden("AdsPanel", canvas).transform;
        Make.Child<Text>(ads._loadingAdsPanel, "Text");
        game.unityAdsManager = ads;

        var slots = Make.Node("Slots", canvas, typeof(Image)).transform;
        // Makes three picked-cannon slots; only slot 0 shows its icon and ammo label at the start.
        var picked = Enumerable.Range(0, 3).Select(i =>
        {
            var slot = Make.Node("Slot" + i, slots, typeof(Image), typeof(Button)).transform;
            Make.Node("Icon", slot, typeof(Image)).SetActive(i == 0);
            var cap = Make.Node("CapLabel", slot, typeof(Image));
            Make.Child<Text>(cap.transform, "Text");
            cap.SetActive(i == 0);
            return slot;
        }).ToArray();
        // One ammo label per slot, found by the "CapLabel/Text" path and indexed like
        // canonBulletArrays.
        game.cannonBulletLabel = picked.Select(s => s.Find("CapLabel/Text").GetComponent<Text>()).ToArray();

        var pickObject = Make.Node("PickCanon", canvas, typeof(Image), typeof(PickCanonManager));
        var pick = battle.pick = pickObject.GetComponent<PickCanonManager>();
        pick.canonGrid = Make.Node("Grid", pickObject.transform).transform;
        // Makes eight grid cells, each with a hidden Image and a hidden Medal holding four hidden
        // medals.
        for (var i = 0; i < 8; i++)
        {
            var cell = Make.Node("Cell" + i, pick.canonGrid, typeof(Image), typeof(Button)).transform;
            Make.Node("Image", cell, typeof(Image)).SetActive(false);
            var medal = Make.Node("Medal", cell).transform;
            medal.gameObject.SetActive(false);
            for (var m = 0; m < 4; m++) Hidden("Medal" + m, medal);
        }
        pick.pickedSlot = picked;
        pick.selectCanonButtons = slots;
        pick.pickCanonPanel = Make.Node("PickPanel", canvas);
        pick.upgradeButton = Make.Node("Upgrade", canvas).transform;
        pick.gameManagerScript = game;
        pick.functionButtons = new[] { Make.Node("PauseButton", canvas) };

        game.canonDataArrays = canons;
        // All three supporters share the same levels: 30 damage, an attackSpeed of 2 and a range
        // of 10, which become a placed supporter's damage, cooldownTime and AttackRange. Each
        // supporter starts at -1.
        game.supporterDataArrays = Supporters.Select(name => Data<SupporterData, SupporterStatData>(name, n => new SupporterStatData
        {
            goldCost = 100 * n, minDamage = 30, maxDamage = 30, attackSpeed = 2, attackRange = 10
        }, -1)).ToArray();
        game.supporterArrays = new System.Collections.Generic.List<BaseSubcharacter>();
        // The tests compare the clip names "Battle" and "End".
        game.backgroundSound = new[] { Resources.Load<AudioClip>("Sounds/Battle"), Resources.Load<AudioClip>("Sounds/End") };

        // The roots are activated only after every field is wired, with the camera, which holds
        // the GameManager, last.
        world.gameObject.Activate();
        canvasObject.Activate();
        cameraObject.Activate();
        return battle;
    }

    /// <summary>
    /// Creates the data asset with three levels built from level(1), level(2) and level(3). Its
    /// sprite is named after the data, which is how a grid cell's image can be checked.
    /// </summary>
    private static TData Data<TData, TStat>(string name, System.Func<int, TStat> level, int startingValue) where TData : BaseData<TStat>
    {
        var data = ScriptableObject.CreateInstance<TData>();
        data.dataName = name;
        data.StartingValue = startingValue;
        data.presentImage = new Sprite { name = name };
        for (var n = 1; n <= 3; n++) data.dataList.Add(level(n));
        return data;
    }

    /// <summary>
    /// Normal and Triple projectiles fall to None.
    /// </summary>
    private static ProjectileDetectCollision.EffectArea Effect(Type type) => type switch
    {
        Type.IceProjectile => ProjectileDetectCollision.EffectArea.Ice,
        Type.FireProjectile => ProjectileDetectCollision.EffectArea.Fire,
        Type.SunrayProjectile => ProjectileDetectCollision.EffectArea.Light,
        Type.MagnetProjectile => ProjectileDetectCollision.EffectArea.Magnet,
        Type.ToxicProjectile => ProjectileDetectCollision.EffectArea.Toxic,
        Type.NuclearProjectile => ProjectileDetectCollision.EffectArea.Nuclear,
        Type.RollingProjectile => ProjectileDetectCollision.EffectArea.Rolling,
        _ => ProjectileDetectCollision.EffectArea.None
    };

    /// <summary>
    /// Sets the world position and returns the transform so that calls can be chained.
    /// </summary>
    public static Transform Place(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y);
        return go.transform;
    }

    private static GameObject Hidden(string name, Transform parent)
    {
        var go = Make.Node(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>A projectile template: the shot, its core that collides, and the explosion.</summary>
    public static Projectile Shot(string name, Transform parent, ProjectileDetectCollision.EffectArea effect = ProjectileDetectCollision.EffectArea.None, bool areaSplit = false)
    {
        var shot = Make.Node(name, parent, typeof(Projectile));
        shot.SetActive(false);
        var core = Make.Node("Core", shot.transform, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(ProjectileDetectCollision));
        var explosion = Hidden("Explosion", core.transform);
        // Only the rolling shot's explosion gets an EffectOnLand component.
        if (effect == ProjectileDetectCollision.EffectArea.Rolling) explosion.AddComponent<EffectOnLand>();
        var detect = core.GetComponent<ProjectileDetectCollision>();
        detect.effectArea = effect;
        detect.isDamagedOnHit = !areaSplit && effect == ProjectileDetectCollision.EffectArea.None;
        detect.explosionEffect_Air = explosion;
        var projectile = shot.GetComponent<Projectile>();
        projectile.core = core;
        projectile.explosionEffect = explosion;
        return projectile;
    }

    private static void RegisterPrefabs(CanonData[] canons)
    {
        var hand = Make.Node("Hand", null, typeof(TutoriolHand));
        Make.Child<Text>(hand.transform, "Text");
        EngineHost.RegisterPrefab("Hand", hand);
        // Registers plain nodes for the status effect prefabs.
        foreach (var effect in new[] { "IceEffect", "FireEffect", "ToxicEffect", "IceBlast" }) EngineHost.RegisterPrefab(effect, Make.Node(effect, null));
        EngineHost.RegisterPrefab("HpLabel", Make.Node("HpLabel", null, typeof(Text)));

        // Each tuple holds a monster name, its attack range and the number stored as the spawner's
        // enemyType.
        foreach (var (name, range, type) in new[] { ("Orc", 1.5f, 0), ("OrcArcher", 5f, 1), ("FlyBat", 5f, 2), ("CaveTroll", 1.5f, 0), ("TrollLord", 1.5f, 0), ("OrcChieftain", 1.5f, 0), ("Balloon", 5f, 2), ("FrostKing", 1.5f, 0) })
        {
            var spawner = Make.Node(name, null, typeof(GameSpawner));
            var monster = Monster(name, spawner.transform, range);
            // Each spawner keeps its monster template as its first child and a "Start" point at
            // (8, -2).
            spawner.GetComponent<GameSpawner>().Set("enemy", monster.gameObject).Set("startPoint", Place(Make.Node("Start", spawner.transform), 8, -2))
                .Set("enemyType", type);
            EngineHost.RegisterPrefab("Monster/" + name, spawner, false);
        }

        for (var i = 0; i < Canons.Length; i++)
        {
            // The cannon root is named by its key, and the battle clones it as, for example,
            // "IceCannon(Clone)" with the CanonController on its "Canon" child.
            var root = Make.Node(Key(Canons[i]), null);
            var canon = Make.Node("Canon", root.transform, typeof(AudioSource), typeof(CanonController)).GetComponent<CanonController>();
            canon.projectileType = Types[i];
            canon.data = canons[i];
            canon.target = Make.Node("Muzzle", canon.transform).transform;
            canon.target.localPosition = new Vector3(1, 0.5f);
            // Only the sunray cannon gets a support device: it starts inactive and has its own
            // "SunrayShot" template that it fires.
            if (Types[i] == Type.SunrayProjectile)
            {
                var device = Make.Node("SunrayDevice", root.transform, typeof(AudioSource), typeof(SunraySupportDevice)).GetComponent<SunraySupportDevice>();
                device.gameObject.SetActive(false);
                device.pointBomb = Make.Node("Point", device.transform);
                device.sunrrayProjectile = Shot("SunrayShot", device.transform).gameObject;
                canon._supportDeviceOfSunray = device;
            }
            EngineHost.RegisterPrefab("Canons/" + Key(Canons[i]), root);
        }

        foreach (var name in Supporters)
        {
            var root = Make.Node(Key(name), null);
            Make.Node("EffectPoint", root.transform);
            // The unit is named like its root; its behaviour component is chosen from the display
            // name, and "Light Shield" falls to the knight branch.
            var unit = Make.Node(Key(name), root.transform, typeof(Animator));
            if (name == "Fire Mage")
            {
                var mage = unit.AddComponent<Magic_Supporter>();
                mage.fireBullet = Shot("Fireball", unit.transform).gameObject;
                mage.pointOfProjectile = unit.transform;
            }
            else if (name == "Revenant")
            {
                var revenant = unit.AddComponent<Revenant_Supporter>();
                revenant.bullet = Shot("Arrow", unit.transform);
                revenant.numberInAturn = 2;
                revenant.pointBullet = revenant.hand = unit.transform;
            }
            else
            {
                var knight = unit.AddComponent<Knight_Supporter>();
                knight.numberOfUnitSummoned = 2;
                // The small knight template is hidden, tagged "TowerUnit" and put on layer 9, the
                // same layer as the tower.
                var small = Hidden("SmallKnight", unit.transform);
                small.tag = "TowerUnit";
                small.layer = 9;
                foreach (var t in new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator) }) small.AddComponent(t);
                var smallKnight = small.AddComponent<Small_Knight_Supporter>();
                smallKnight.hp = 30;
                smallKnight.movementSpeed = 1;
                smallKnight.attackSpeed = 0.5f;
                smallKnight.healthBar = Make.Node("Bar", Make.Node("HP", small.transform).transform);
                knight.smallKnightPrefab = small;
            }
            EngineHost.RegisterPrefab("Sup/" + Key(name), root);
        }
    }

    /// <summary>A monster template (inactive) under its spawner.</summary>
    private static MonsterController Monster(string name, Transform spawner, float range)
    {
        // The monster template is inactive, tagged "Enemy" and put on layer 8. It walks toward
        // negative x, deals 5 damage, and carries a bomb shot and a "_footPoint" set by name.
        var go = Make.Node(name, spawner, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource), typeof(MonsterController));
        go.SetActive(false);
        go.tag = "Enemy";
        go.layer = 8;
        var monster = go.GetComponent<MonsterController>();
        monster.coreAnim = Make.Node("Core", go.transform, typeof(Animator), typeof(SpriteRenderer)).GetComponent<Animator>();
        monster.healthBar = Make.Node("Bar", Hidden("HP", go.transform).transform);
        monster.movex = -1;
        monster.Speed = 1;
        monster.range = range;
        monster.minDamage = monster.maxDamage = 5;
        monster.delayAttackTime = 0.2f;
        monster.monsterSounds = new AudioClip[0];
        monster.bomb = Shot("Bomb", go.transform).gameObject;
        monster.Set("_footPoint", Make.Node("Foot", go.transform).transform);
        return monster;
    }
}
