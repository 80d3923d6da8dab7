/*
 * Drives one enemy in a 2D scene: it moves toward a tower target, attacks once in range, takes
 * damage and dies with score and achievement rewards. Each FixedUpdate raycasts from the foot
 * point toward gameManager.towerTargetPoint on the Player layer. When a Tower-tagged hit is closer
 * than range, the monster stops and the Move coroutine starts, which keeps restarting RandomAttack
 * according to movePattern. Bosses draw a random entry of skills for each attack instead of a
 * plain throw or melee strike. Hit applies resistances and updates the health bar, and at zero
 * health calls Die, which reports achievements and runs WaitToDie to award points and destroy the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using Spine.Unity;

/// <summary>
/// Several coroutines are started and stopped by string name, so those names must stay equal to the
/// method names. Instances also change each other: HealthByTime raises other monsters' health, and
/// Roar changes their damage and speed.
/// </summary>
public class MonsterController : MonoBehaviour
{
    /// <summary>
    /// A boss draws one entry of skills at random. The index it draws, not the SkillType value,
    /// picks the animation from _animNames, so _animNames needs an entry for every index whose case
    /// reads it.
    /// </summary>
    public enum SkillType
    {
        None,
        Throwing,
        Roar,
        Toss,
        Shield,
        Health,
        Flare,
        Bullet,
        FrostHunger
    }

    /// <summary>
    /// Selects what Move does once the monster is in range. Flash also swaps velocity-based
    /// approach for the FlashMove dash loop.
    /// </summary>
    public enum MovePattern
    {
        Normal,
        Random,
        FlyOver,
        Flash
    }

    /// <summary>
    /// Each identifier is passed to Social.ReportProgress and reused as a PlayerPrefs key that
    /// records whether the bonus points for that achievement were already granted.
    /// </summary>
    private const string AchievementKillMonster = "ACHIEVEMENT_KILL_MONSTER_ID";
    private const string Achievement100KillMonster = "ACHIEVEMENT_100_KILL_MONSTER_ID";
    private const string Achievement500KillMonster = "ACHIEVEMENT_500_KILL_MONSTER_ID";
    private const string Achievement1000KillMonster = "ACHIEVEMENT_1000_KILL_MONSTER_ID";
    private const string Achievement5000KillMonster = "ACHIEVEMENT_5000_KILL_MONSTER_ID";
    private const string AchievementKillCaveTroll = "ACHIEVEMENT_KILL_CAVE_TROLL_ID";
    private const string AchievementKillTrollLord = "ACHIEVEMENT_KILL_TROLL_LORD_ID";
    private const string AchievementKillOrcChieftain = "ACHIEVEMENT_KILL_ORC_CHIEFTAIN_ID";
    private const string AchievementKillOrcBalloon = "ACHIEVEMENT_KILL_ORC_BALLOON_ID";
    private const string AchievementKillFrostKing = "ACHIEVEMENT_KILL_FROST_KING_ID";

    public MovePattern movePattern = MovePattern.Normal;
    public SkillType[] skills;
    /// <summary>
    /// Indexed by the same random index as skills, not by SkillType value.
    /// </summary>
    public string[] _animNames = new string[] { "skill1", "skill2" };

    /// <summary>
    /// Compared with the measured foot-ray distance to decide when to stop and attack. A value
    /// above 2 also makes a non-boss monster throw instead of striking in melee.
    /// </summary>
    public float range = 7.0f;
    public GameObject bomb;
    public Transform target;
    /// <summary>
    /// Score added by WaitToDie after the death delay.
    /// </summary>
    public int point = 100;
    /// <summary>
    /// Seconds between attacks. Normal and Random add delayAttackTime to it, while Flash waits only
    /// this long.
    /// </summary>
    public float cooldown = 3.0f;
    public GameObject healthBar;
    /// <summary>
    /// Current hit points. The value it holds at Start becomes maxHealth, so the inspector value is
    /// the full amount.
    /// </summary>
    public float health = 100.0f;
    [SerializeField]
    private float delayDieTime = 2;

    public Animator coreAnim;
    public SkeletonAnimation skeletonAnim;
    public bool isShakeCam;
    [SerializeField]
    private Transform _footPoint;
    /// <summary>
    /// Recomputed each physics step. The starting 12 is above the default range of 7, so
    /// FlashMove's loop begins even before the first raycast.
    /// </summary>
    private float _distance = 12;
    [SerializeField]
    private Transform pointBomb;
    public AudioClip[] monsterSounds;
    /// <summary>
    /// Wind-up between starting the attack animation and releasing the projectile or applying melee
    /// damage.
    /// </summary>
    public float delayAttackTime;
    /// <summary>
    /// Multiplies velocity. In FlashMove it is also the dash duration in seconds, and Roar scales
    /// it temporarily.
    /// </summary>
    public float Speed;
    private string _currentAnim = string.Empty;
    /// <summary>
    /// Horizontal velocity factor, multiplied by Speed. movey stays 0 until the FlyOver pattern
    /// sets it to 5.
    /// </summary>
    public float movex = 0.0f;
    /// <summary>
    /// Percent reductions: each point removes 1% of the matching damage type, so armor 25 turns 40
    /// physical damage into 30.
    /// </summary>
    public int magicResits = 0;
    public int armor = 0;
    public bool _isTriggerEffect = false;
    /// <summary>
    /// Bounds handed to GameUtils.RollDamage by Damage. Roar raises them for a while, and
    /// ResetDamage restores the copies taken in Start.
    /// </summary>
    public int minDamage, maxDamage;
    public GameManager gameManager;
    /// <summary>
    /// Set by Hit when health reaches zero. It ends the sound, movement and attack loops and blocks
    /// further hits.
    /// </summary>
    public bool _isDeath = false;
    public bool _isBoss = false;
    [SerializeField]
    private bool _forceShoot = false;
    /// <summary>
    /// Set by the Random and FlyOver patterns and by Die. While it is true, FixedUpdate cannot
    /// switch an in-range monster back to running.
    /// </summary>
    private bool _forceMovement = false;
    /// <summary>
    /// True while the monster is stopped and attacking. It also ends the StartShakeCam loop, and
    /// Die sets it so FixedUpdate's approach logic stays idle.
    /// </summary>
    private bool _isInRange = false;
    /// <summary>
    /// Snapshot of health taken in Start. Both the health bar scale and the healing cap are
    /// relative to it.
    /// </summary>
    private float maxHealth;
    private float movey = 0.0f;
    /// <summary>
    /// Position recorded at the moment the monster came into range.
    /// </summary>
    private float _posY = 0.0f, _posX = 0.0f;
    private Material _defaultMat;
    private bool _onHitOther = false;
    /// <summary>
    /// Last transform hit by the foot raycast. FixedUpdate only overwrites it on a hit, so a later
    /// miss keeps the old target.
    /// </summary>
    private Transform _currentTarget;
    /// <summary>
    /// Latched true after a FlyOver monster's first ranged attack, so that monster throws only
    /// once. Nothing in this class clears it.
    /// </summary>
    private bool _isStopAttack = false;
    /// <summary>
    /// Keeps FixedUpdate from starting a second FlashMove while one is still looping.
    /// </summary>
    private bool _onFlashMoving = false;

    /// <summary>
    /// The first monster spawned while gameManager.firstMonsterGened is false shows a tutorial hand
    /// for five seconds, then sets the flag so later monsters skip it.
    /// </summary>
    void Start()
    {
        if (!gameManager.firstMonsterGened)
        {
            gameManager.firstMonsterGened = true;
            GameObject _hand = Instantiate(Resources.Load("Hand")) as GameObject;
            _hand.transform.SetParent(gameManager.pausePanel.transform.parent);
            _hand.transform.SetAsFirstSibling();
            _hand.transform.localScale = Vector3.one;
            _hand.GetComponent<TutoriolHand>().key = "FirstKilled";
            _hand.GetComponent<TutoriolHand>().focusTrans = transform;
            _hand.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "Shoot an enemy!";
            _hand.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().color = Color.yellow;
            _hand.transform.position = transform.position + Vector3.up;
            _hand.SetActive(true);
            Destroy(_hand, 5.0f);
        }
        if(isShakeCam)
        {
            StartCoroutine(StartShakeCam());
        }
        // _audio must be set before PlaySoundPerSecond starts, because that coroutine plays its
        // first clip synchronously inside StartCoroutine.
        _audio = GetComponent<AudioSource>();
        if (coreAnim != null && coreAnim.GetComponent<SpriteRenderer>() != null)
        {
            _defaultMat = coreAnim.GetComponent<SpriteRenderer>().material;
        }
        // These snapshots must come before any Roar buff or damage can change the live values,
        // because ResetDamage and the healing cap restore from them.
        maxHealth = health;
        _currentMinDamage = minDamage;
        _currentMaxDamage = maxDamage;
        _currentSpeed = Speed;
        if(movePattern == MovePattern.Flash)
        {
            StartCoroutine(FlashMove());
        }
        StartCoroutine(PlaySoundPerSecond());
    }

    /// <summary>
    /// Plays clip 0 at once and then every 7 seconds until death. PlaySound skips the call if
    /// monsterSounds has no clip at index 0.
    /// </summary>
    private IEnumerator PlaySoundPerSecond()
    {
        while(!_isDeath)
        {
            Debug.Log("While play sound");
            PlaySound(0);
            yield return new WaitForSeconds(7);
        }
    }

    /// <summary>
    /// Shakes the game manager's object every 0.8 seconds while the monster approaches. The loop
    /// ends once _isInRange is set by FixedUpdate, Die or WaitToDie.
    /// </summary>
    private IEnumerator StartShakeCam()
    {
        while (!_isInRange)
        {
            Debug.Log("While Shake Cam");
            iTween.ShakeRotation(gameManager.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0), "time", 0.5f, "ignoretimescale", true));
            yield return new WaitForSeconds(0.8f);
        }
    }

    private AudioSource _audio;
    private int _currentMinDamage, _currentMaxDamage;
    private float _currentSpeed;

    void FixedUpdate()
    {
        // Only monsters with a foot point move or attack through this path.
        if (_footPoint != null)
        {
            Vector2 fp = new Vector2();
            // The ray starts at the foot point, points toward the tower target, reaches at most 20
            // units, and tests only the Player layer.
            RaycastHit2D hit = Physics2D.Raycast(_footPoint.position, gameManager.towerTargetPoint.position - _footPoint.position, 20.0f, LayerMask.GetMask("Player"));
            if (hit.collider != null)
            {
                _currentTarget = hit.transform;
                fp = hit.point;
                Debug.DrawLine(_footPoint.position, hit.point, Color.red);
            }
            // On a miss fp stays at the origin, so _distance becomes the foot point's distance
            // from (0,0) rather than from a target.
            _distance = Vector3.Distance(fp, _footPoint.position);
            if (_currentTarget != null)
            {
                if (!_isInRange && !_isDeath)
                {
                    // Flash monsters move only through FlashMove tweens, so their velocity is left
                    // untouched.
                    if (movePattern != MovePattern.Flash)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(movex * Speed, movey * Speed);
                    }
                    // Stopping needs both a close hit and a Tower tag. Example: with range 7, a
                    // Tower hit 6.5 units away stops the monster and starts Move.
                    if (_distance < range && _currentTarget.tag.Contains("Tower"))
                    {
                        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                        _isInRange = true;
                        _posY = transform.position.y;
                        _posX = transform.position.x;
                        // Stopping Move by name first keeps a single Move loop alive if the
                        // monster enters range again.
                        StopCoroutine("Move");
                        StartCoroutine("Move");
                    }
                }
                else if (_distance >= range && !_isDeath && _isInRange && !_forceMovement)
                {
                    _isInRange = false;
                    if (!_onFlashMoving && movePattern == MovePattern.Flash)
                    {
                        StartCoroutine(FlashMove());
                    }
                    PlayAnim("run");
                }
            }
            else
                _isInRange = false;
        }
    }
    /// <summary>
    /// Each cycle fades the sprite out over 0.2 s and switches to layer 10. It tweens the object
    /// left by Speed*5 units over Speed seconds, waits 0.5 s more, fades back in and restores layer
    /// 8. With Speed 0.4 a cycle moves 2 units and lasts 0.2+0.9+0.1+0.1 = 1.3 s. _distance is
    /// checked only between cycles.
    /// </summary>
    private IEnumerator FlashMove()
    {
        _onFlashMoving = true;
        while(_distance > range)
        {
            Debug.Log("while Flash");
            iTween.FadeTo(coreAnim.gameObject, 0, 0.2f);
            yield return new WaitForSeconds(0.2f);
            gameObject.layer = 10;
            iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + Vector3.left * Speed * 5, "time", Speed, "islocal", false));
            yield return new WaitForSeconds(Speed + 0.5f);
            iTween.FadeTo(coreAnim.gameObject, 1, 0.2f);
            yield return new WaitForSeconds(0.1f);
            gameObject.layer = 8;
            yield return new WaitForSeconds(0.1f);
        }
        _onFlashMoving = false;
    }

    /// <summary>
    /// A Spine monster restarts an animation only when its name differs from the last one
    /// requested, so asking for the current one again does not replay it. An Animator monster skips
    /// the call only if layer 0 is already in that state, and _isLoop affects Spine only.
    /// </summary>
    void PlayAnim(string _animName, bool _isLoop = true)
    {
        if (skeletonAnim != null)
        {
            if (_animName != _currentAnim)
            {
                skeletonAnim.AnimationName = _animName;
                skeletonAnim.Initialize(true);
                skeletonAnim.loop = _isLoop;
                _currentAnim = _animName;
            }
        }
        else
        {
            if (!coreAnim.GetCurrentAnimatorStateInfo(0).IsName(_animName))
            {
                coreAnim.Play(_animName);
            }
        }
    }

    /// <summary>
    /// Callers use index 0 for the periodic sound, 1 for attacks, 2 on death, 3 when hit, and 4 for
    /// boss skills drawn at a nonzero index. An index past the array is skipped silently.
    /// </summary>
    void PlaySound(int _soundNum)
    {
        if (monsterSounds.Length > _soundNum)
        {
            _audio.clip = monsterSounds[_soundNum];
            _audio.Play();
        }
    }

    /// <summary>
    /// Started by name from Move so that Move and Die can stop it by name. A non-boss monster
    /// throws bomb or strikes in melee, while a boss picks one skill uniformly from skills.
    /// </summary>
    IEnumerator RandomAttack()
    {
        if (!_isBoss)
        {
            if (!_isStopAttack)
            {
                // This tests the configured range, not the measured distance, so each monster
                // always uses the same kind of attack.
                if (range > 2)
                {
                    PlaySound(1);
                    PlayAnim("attack", false);
                    GameObject newBomb = Instantiate(bomb);
                    if(pointBomb != null)
                    {
                        newBomb.transform.position = pointBomb.position;
                    }
                    else
                    {
                        newBomb.transform.position = transform.position + Vector3.left;
                    }
                    Projectile newBombScript = newBomb.GetComponent<Projectile>();
                    // Without a current target the projectile keeps its prefab values for damage
                    // and destination.
                    if(newBombScript != null && _currentTarget != null)
                    {
                        newBombScript._damage = Damage();
                        newBombScript.targetPosition = _currentTarget.position;
                        // Flight time grows with distance: 6 units gives a lobTime of 0.6.
                        newBombScript.lobTime = Vector3.Distance(newBomb.transform.position, _currentTarget.position) * 0.1f;
                    }
                    Vector3 _direction = new Vector3();
                    if (newBombScript.core != null && newBombScript.core.GetComponent<ProjectileDetectCollision>() != null)
                    {
                        // The aim point sits 2.5 units above the target plus a random vertical
                        // offset between -0.9 and +0.9.
                        _direction = (newBombScript.targetPosition + Vector3.up * 2.5f + Vector3.up * Random.Range(0, 0.9f) + Vector3.down * Random.Range(0, 0.9f) - newBomb.transform.position).normalized;
                        float _angle = Vector3.Angle(Vector3.left, _direction);
                        // Rotates the core relative to facing left. Vector3.Angle returns an
                        // unsigned value from 0 to 180 degrees.
                        newBombScript.core.transform.eulerAngles = new Vector3(0f, 0f, _angle * -1);
                        newBombScript.core.GetComponent<ProjectileDetectCollision>().gameManager = gameManager;
                    }
                    if (movePattern == MovePattern.FlyOver)
                    {
                        _isStopAttack = true;
                    }
                    // Activation waits for the wind-up so the projectile appears when the attack
                    // animation releases it.
                    yield return new WaitForSeconds(delayAttackTime);
                    newBomb.SetActive(true);
                    if (_forceShoot)
                    {
                        // _distance is read again after the wait, so the push uses the latest
                        // distance. At distance 5 the force is the unit direction times 400.
                        newBombScript.core.GetComponent<Rigidbody2D>().gravityScale = 1;
                        newBombScript.core.GetComponent<Rigidbody2D>().AddForce(_direction * 80 * _distance);
                    }
                }
                else
                {
                    // Damage lands after the wind-up. A Small_Knight_Supporter target takes it
                    // directly, and any other target is routed to gameManager.Hit.
                    PlayAnim("attack", false);
                    yield return new WaitForSeconds(delayAttackTime);
                    PlaySound(1);
                    if(_currentTarget != null)
                    {
                        if (_currentTarget.GetComponent<Small_Knight_Supporter>() != null)
                        {
                            _currentTarget.GetComponent<Small_Knight_Supporter>().Hit(Damage());
                        }
                        else
                        {
                            gameManager.Hit(Damage());
                        }
                    }
                }
            }
        }
        else
        {
            // The index, not the SkillType, picks the animation name and the sound: clip 1 for
            // index 0, clip 4 otherwise.
            int _rdSkill = Random.Range(0, skills.Length);
            switch (skills[_rdSkill])
            {
                case SkillType.None:
                    break;
                case SkillType.Throwing:
                    // With no target this skill does nothing, and the whole attack interval passes
                    // without an attack.
                    if (_currentTarget == null) break;
                    PlayAnim(_animNames[_rdSkill], false);
                    GameObject newBomb = Instantiate(bomb);
                    if(pointBomb != null)
                    {
                        newBomb.transform.position = pointBomb.position;
                    }
                    else
                    {
                        newBomb.transform.position = transform.position + Vector3.left;
                    }
                    Projectile newBombScript = newBomb.GetComponent<Projectile>();
                    newBombScript.targetPosition = _currentTarget.position;
                    newBombScript._damage = Damage();
                    Vector3 _direction = new Vector3();
                    if (newBombScript.core != null && newBombScript.core.GetComponent<ProjectileDetectCollision>() != null)
                    {
                        // Aimed straight at the target, with no upward offset, unlike the non-boss
                        // throw.
                        _direction = (_currentTarget.position - newBomb.transform.position).normalized;
                        float _angle = Vector3.Angle(Vector3.left, _direction);
                        newBombScript.core.transform.eulerAngles = new Vector3(0f, 0f, _angle * -1);
                        newBombScript.core.GetComponent<ProjectileDetectCollision>().gameManager = gameManager;
                    }
                    if(_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(delayAttackTime);
                    newBomb.SetActive(true);
                    newBombScript.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction.x, _direction.y) * 500);
                    yield return new WaitForSeconds(1);
                    PlayAnim("special_action");
                    break;
                case SkillType.Roar:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(0.5f);
                    iTween.ShakeRotation(gameManager.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0), "time", 0.5f, "ignoretimescale", true));
                    // Runs as a separate coroutine so that Move's restart of RandomAttack by name
                    // cannot cut the buff off before ResetDamage runs. Shield, Health, Flare,
                    // Bullet and FrostHunger follow the same pattern.
                    StartCoroutine(Roar());
                    break;
                case SkillType.Toss:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    // Gathers up to three other monsters within 3 units whose x is not greater
                    // than this one's, skipping names that contain Dragon or Bat. It lobs each one
                    // onto the tower.
                    int _monsterNumber = 0;
                    yield return new WaitForSeconds(0.7f);
                    iTween.ShakeRotation(gameManager.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0), "time", 0.5f, "ignoretimescale", true));
                    Transform _monsterPool = gameManager.monsterPool;
                    for (int i = 0; i < _monsterPool.childCount; i++)
                    {
                        Transform _mons = _monsterPool.GetChild(i);
                        if (Vector3.Distance(transform.position, _mons.position) < 3 && !_mons.name.Contains("Dragon") && !_mons.name.Contains("Bat"))
                        {                     
                            if (transform.position.x >= _mons.transform.position.x && _monsterNumber < 3 && _mons != gameObject.transform)
                            {
                                // A temporary parent carries the monster across to the tower.
                                // Meanwhile MoveBy tweens on the child add a 2-unit rise and fall
                                // and RotateAdd spins it once.
                                GameObject _newTrans = new GameObject();
                                _newTrans.transform.position = _mons.position;
                                // Gravity is turned off during the lob so physics does not pull
                                // against the tweens. OnCompleteToss turns it back on.
                                _mons.GetComponent<Rigidbody2D>().gravityScale = 0;
                                float lobTime = 1;
                                iTween.MoveBy(_mons.gameObject, iTween.Hash("y", 2, "time", lobTime / 2, "easeType", iTween.EaseType.easeOutQuad));
                                iTween.MoveBy(_mons.gameObject, iTween.Hash("y", -2, "time", lobTime / 2, "delay", lobTime / 2, "easeType", iTween.EaseType.easeInCubic));
                                _mons.SetParent(_newTrans.transform);
                                iTween.RotateAdd(_mons.gameObject, iTween.Hash("z", 360, "time", lobTime, "easeType", iTween.EaseType.linear));
                                // The landing point is 2 units right of and 2.4 units above the
                                // tower target point. oncompleteparams passes the temporary parent
                                // to OnCompleteToss.
                                iTween.MoveTo(_newTrans, iTween.Hash("position", gameManager.towerTargetPoint.transform.position + Vector3.right * 2 + Vector3.up * 2.4f, "time", lobTime, "islocal", false, "easeType", iTween.EaseType.linear, "oncomplete", "OnCompleteToss", "oncompletetarget", gameObject, "oncompleteparams", _newTrans));
                                _monsterNumber++;
                                // Reparenting removes the child from monsterPool and shifts later
                                // children down one slot, so the index steps back to revisit the
                                // same slot.
                                i--;
                            }
                        }
                    }
                    yield return new WaitForSeconds(0.3f);
                    // Runs once, firing a single projectile with force 800 (800 + 200*0).
                    for (int i = 0; i < 1; i++)
                    {                        
                        GameObject _tree = Instantiate(bomb);
                        if (pointBomb != null)
                        {
                            _tree.transform.position = pointBomb.position;
                        }
                        else
                        {
                            _tree.transform.position = transform.position + Vector3.left;
                        }
                        Projectile _projectileScript = _tree.GetComponent<Projectile>();
                        _projectileScript._damage = Damage();
                        Vector3 _dir = new Vector3();
                        // Without a target _dir stays zero, so the AddForce below has no effect.
                        if (_projectileScript.core != null && _projectileScript.core.GetComponent<ProjectileDetectCollision>() != null && _currentTarget != null)
                        {
                            _dir = (_currentTarget.position - _tree.transform.position).normalized;

                             float _angle = Vector3.Angle(Vector3.left, _dir);
                            _projectileScript.core.transform.eulerAngles = new Vector3(0f, 0f, _angle * -1);
                            _projectileScript.core.GetComponent<ProjectileDetectCollision>().gameManager = gameManager;
                        }
                        _tree.SetActive(true);
                        _projectileScript.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_dir.x, _dir.y) * (800 + 200 * i));
                        yield return new WaitForSeconds(0.2f);
                    }
                    yield return new WaitForSeconds(0.5f);
                    PlayAnim("idle");
                    break;
                case SkillType.Shield:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(0.5f);       
                    // The shield lasts 6 seconds after a 1-second settle inside ActiveShield.
                    StartCoroutine(ActiveShield(6));
                    break;
                case SkillType.Health:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(0.5f);
                    // Three one-second heal ticks.
                    StartCoroutine(HealthByTime(3));
                    break;
                case SkillType.Flare:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(0.5f);
                    // Flare runs the same healing coroutine as Health.
                    StartCoroutine(HealthByTime(3));

                    break;
                case SkillType.Bullet:
                    PlayAnim("attack", false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    // No wind-up wait here, because Bullet applies its own 1.3-second delay.
                    StartCoroutine(Bullet());
                    break;
                case SkillType.FrostHunger:
                    PlayAnim(_animNames[_rdSkill], false);
                    if (_rdSkill == 0)
                    {
                        PlaySound(1);
                    }
                    else
                    {
                        PlaySound(4);
                    }
                    yield return new WaitForSeconds(1f);
                    PlayAnim("idle");
                    // The freeze lasts 10 seconds and starts after the 1-second animation.
                    StartCoroutine(FrostHunger(10));
                    break;
                default:
                    break;
            }
        }    
    }

    /// <summary>
    /// Spawns the projectile at pointBomb and holds it kinematic for 2 seconds, then releases it
    /// with a leftward force of 300. pointBomb must be assigned for any boss that has this skill.
    /// </summary>
    private IEnumerator Bullet()
    {
        yield return new WaitForSeconds(1.3f);
        GameObject _rocketBomb = Instantiate(bomb);
        _rocketBomb.GetComponent<Projectile>().core.GetComponent<ProjectileDetectCollision>().gameManager = gameManager;
        _rocketBomb.transform.localScale = Vector3.one;
        _rocketBomb.transform.position = pointBomb.position;
        _rocketBomb.GetComponent<Projectile>().core.GetComponent<Rigidbody2D>().isKinematic = true;
        _rocketBomb.SetActive(true);
        PlayAnim("idle");
        yield return new WaitForSeconds(2);
        _rocketBomb.GetComponent<Projectile>().core.GetComponent<Rigidbody2D>().isKinematic = false;
        _rocketBomb.GetComponent<Projectile>().core.GetComponent<Rigidbody2D>().AddForce(new Vector2(-300, 0));
        
    }

    /// <summary>
    /// Stuns every supporter in gameManager.supporterArrays and puts a 0.3-scale IceBlast on each
    /// one for _time seconds. It deals one Damage roll through gameManager.Hit, then unstuns the
    /// supporters after _time. Each supporter's parent needs a child named EffectPoint.
    /// </summary>
    private IEnumerator FrostHunger(int _time)
    {
        foreach(BaseSubcharacter _sup in gameManager.supporterArrays)
        {
            _sup.Stun(true);
            GameObject _ice = Instantiate(Resources.Load("IceBlast")) as GameObject;
            _ice.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            _ice.transform.position = _sup.transform.parent.FindChild("EffectPoint").position;
            _ice.SetActive(true);
            Destroy(_ice, _time);
        }
        gameManager.Hit(Damage());
        yield return new WaitForSeconds(_time);
        foreach(BaseSubcharacter _sup in gameManager.supporterArrays)
        {
            _sup.Stun(false);
        }
    }

    private IEnumerator HealthByTime(int _time)
    {
        // Nearby monsters are gathered once, within a radius of about 0.8 on the Monster layer, so
        // monsters that arrive later are not healed. The healer itself counts if its own collider
        // is inside the circle on that layer.
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, 0.79999995f, LayerMask.GetMask("Monster"));
        transform.FindChild("RecoveryHealth").gameObject.SetActive(true);
        for(int i = 0; i < _time; i ++)
        {
            foreach(Collider2D _col in hitColliders)
            {
                // The null check covers colliders destroyed during the one-second waits between
                // ticks.
                if(_col != null && _col.GetComponent<MonsterController>() != null)
                {
                    MonsterController _mo = _col.GetComponent<MonsterController>();
                    // Each tick adds 5% of current health, capped at maxHealth. With max 100, 60
                    // becomes 63, then 66.15, then about 69.46.
                    if (_mo.health + _mo.health * 0.05f <= _mo.maxHealth)
                    {
                        _mo.health += _mo.health * 0.05f;
                    }
                    else
                    {
                        _mo.health = _mo.maxHealth;
                    }
                    // Restarting by name refreshes the healed monster's 2-second health bar
                    // display.
                    _mo.StopCoroutine("FadeHealthBar");
                    _mo.StartCoroutine("FadeHealthBar", _mo.health);
                }
            }
            yield return new WaitForSeconds(1);
            // After the first tick the healer returns to idle while the remaining ticks continue.
            if(i == 0)
            {
                PlayAnim("idle");
            }
        }
        transform.FindChild("RecoveryHealth").gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the child named Shield, bounces it up to full scale and makes the body kinematic.
    /// After 1 s plus _time it shrinks the shield back to zero.
    /// </summary>
    private IEnumerator ActiveShield(float _time)
    {
        Transform _shieldTrans = transform.FindChild("Shield");
        _shieldTrans.gameObject.SetActive(true);
        GetComponent<Rigidbody2D>().isKinematic = true;
        iTween.ScaleTo(_shieldTrans.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        yield return new WaitForSeconds(1f);
        PlayAnim("idle");
        yield return new WaitForSeconds(_time);
        iTween.ScaleTo(_shieldTrans.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", iTween.EaseType.easeInBounce));
    }

    /// <summary>
    /// Buffs every MonsterController directly under monsterPool, this one included, by 20% for
    /// about 4 seconds. ResetDamage restores the values from Start instead of subtracting, so the
    /// first reset removes any stacked buffs at once.
    /// </summary>
    private IEnumerator Roar()
    {
        foreach(Transform _trans in gameManager.monsterPool)
        {
            if(_trans.GetComponent<MonsterController>() != null)
            {
                _trans.GetComponent<MonsterController>().IncreaseDamageSpeed(0.2f);
            }
        }
        yield return new WaitForSeconds(1f);
        PlayAnim("idle");
        yield return new WaitForSeconds(3f);
        foreach (Transform _trans in gameManager.monsterPool)
        {
            if (_trans.GetComponent<MonsterController>() != null)
            {
                _trans.GetComponent<MonsterController>().ResetDamage();
            }
        }
    }

    /// <summary>
    /// The integer damage bounds grow by the truncated fraction. With _amount 0.2, maxDamage 12
    /// becomes 14, but minDamage 4 stays 4 because 0.8 truncates to 0. The red tint shows only on
    /// monsters whose core Animator has a SpriteRenderer.
    /// </summary>
    public void IncreaseDamageSpeed(float _amount)
    {
        if (coreAnim != null && coreAnim.GetComponent<SpriteRenderer>() != null)
        {
            coreAnim.GetComponent<SpriteRenderer>().color = new Color32(255, 84, 84, 255);
        }
        maxDamage += (int)(maxDamage * _amount);
        minDamage += (int)(minDamage * _amount);
        Speed += Speed * _amount;
    }

    /// <summary>
    /// Restores the values copied in Start, so it also undoes any other change made to these fields
    /// since then.
    /// </summary>
    public void ResetDamage()
    {
        if (coreAnim != null && coreAnim.GetComponent<SpriteRenderer>() != null)
        {
            coreAnim.GetComponent<SpriteRenderer>().color = Color.white;
        }
        maxDamage = _currentMaxDamage;
        minDamage = _currentMinDamage;
        Speed = _currentSpeed;
    }

    /// <summary>
    /// iTween calls this when a toss ends, passing the temporary parent. It restores gravity on the
    /// tossed monster, returns it to monsterPool and destroys the parent. If the tossed monster was
    /// destroyed in flight, only the parent is destroyed.
    /// </summary>
    public void OnCompleteToss(GameObject _gameObject)
    {
        if (_gameObject.transform.childCount > 0)
        {
            _gameObject.transform.GetChild(0).GetComponent<Rigidbody2D>().gravityScale = 1;
            _gameObject.transform.GetChild(0).SetParent(gameManager.monsterPool);
        }
        Destroy(_gameObject);
    }

    IEnumerator Move()
    {
        switch (movePattern)
        {
            case MovePattern.Normal:
                // Attacks repeat every cooldown + delayAttackTime seconds until range is lost or
                // the monster dies. Restarting by name keeps at most one RandomAttack running.
                while (_isInRange && !_isDeath)
                {
                    Debug.Log("While move normal");
                    StopCoroutine("RandomAttack");
                    StartCoroutine("RandomAttack");
                    yield return new WaitForSeconds(cooldown + delayAttackTime);
                }
                break;
            case MovePattern.Random:
                // Random wanders between the bounds whether or not it is in range. _forceMovement
                // keeps FixedUpdate from switching it back to running, and this loop ignores
                // _isInRange.
                _forceMovement = true;
                // boundersForFlyMonster[0] is used as the top-left corner and [1] as the
                // bottom-right.
                Vector3 _topLeftPoint = gameManager.boundersForFlyMonster[0].transform.position;
                Vector3 _bottomRightPoint = gameManager.boundersForFlyMonster[1].transform.position;                
                while (!_isDeath)
                {
                    Debug.Log("While move random");
                    float _randomX = Random.Range(_topLeftPoint.x, _bottomRightPoint.x);
                    float _randomY = Random.Range(_bottomRightPoint.y, _topLeftPoint.y);                
                    // Travel time in seconds is half the distance, so the monster moves 2 units
                    // per second, followed by a 0.5 s pause. For example, 6 units takes 3 s plus
                    // 0.5 s.
                    float _timeCalculated = Vector3.Distance(transform.position, new Vector3(_randomX, _randomY, transform.position.z));
                    
                    iTween.MoveTo(transform.gameObject, iTween.Hash("position", new Vector3(_randomX, _randomY, transform.position.z), "time", _timeCalculated * 0.5f, "islocal", false, "easetype", iTween.EaseType.linear));
                    yield return new WaitForSeconds(_timeCalculated * 0.5f + 0.5f);
                    if (!_isDeath)
                    {
                        StopCoroutine("RandomAttack");
                        StartCoroutine("RandomAttack");
                        yield return new WaitForSeconds(cooldown + delayAttackTime);
                    }
                }
                break;
            // Attacks once, then clears _isInRange and sets movey to 5, so FixedUpdate applies
            // velocity (movex*Speed, 5*Speed). If the monster comes into range again, this case
            // runs again, but _isStopAttack blocks another throw.
            case MovePattern.FlyOver:
                if (!_isDeath)
                {
                    _forceMovement = true;
                    _isInRange = false;
                    StopCoroutine("RandomAttack");
                    StartCoroutine("RandomAttack");
                    movey = 5;
                    GetComponent<Rigidbody2D>().velocity = new Vector2(movex * Speed, Speed * 5);
                }
                break;
            case MovePattern.Flash:
                while (_isInRange && !_isDeath)
                {
                    Debug.Log("While move Flash");
                    StopCoroutine("RandomAttack");
                    StartCoroutine("RandomAttack");
                    // Flash waits only cooldown between attacks, without delayAttackTime.
                    yield return new WaitForSeconds(cooldown);
                }
                break;
        }
    }

    /// <summary>
    /// Drops an item and plays the death clip at once. The point award and the kill report to
    /// gameManager wait for delayDieTime, just before the object is destroyed.
    /// </summary>
    IEnumerator WaitToDie()
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        _isInRange = true;
        GetComponent<Rigidbody2D>().isKinematic = true;
        gameManager.GenItem(transform.position);
        PlaySound(2);
        PlayAnim("die", false);
        yield return new WaitForSeconds(delayDieTime);
        gameManager.AddPoint(point);
        gameManager.KillMonster();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Each call rolls again, so a projectile's damage is fixed when it is created and includes any
    /// Roar buff active at that moment.
    /// </summary>
    public float Damage()
    {
        return GameUtils.RollDamage(minDamage, maxDamage);
    }

    /// <summary>
    /// _dmgType picks the reduction: MAGICAL uses magicResits, PHYSICAL uses armor, and 2 passes
    /// damage through unchanged. A value matching no case leaves the damage at 0 but still shows
    /// the label and the bar. _currentDamage only picks the label style.
    /// </summary>
    public void Hit(float _dmg, int _dmgType, float _currentDamage = 0)
    {
        if (!_isDeath)
        {
            PlaySound(3);
            float _dmgCalculated = 0;
            switch (_dmgType)
            {
                case (int)Monster.DAMAGE_TYPE.MAGICAL://magic
                    // Example: magicResits 30 turns 50 magic damage into 35.
                    _dmgCalculated = _dmg * (1 - 0.01f * magicResits);
                    break;
                case (int)Monster.DAMAGE_TYPE.PHYSICAL://armor
                    _dmgCalculated = _dmg * (1 - 0.01f * armor);
                    break;
                case 2://true
                    _dmgCalculated = _dmg;
                    break;
            }
            // The label is parented to the object named Canvas and placed at the monster's world
            // position. It grows during the first half of _time and shrinks in the second half.
            // After a random delay of 0 to 0.7 s it drifts 150 local units up, and it is destroyed
            // after 2.7 s.
            GameObject _lb = Instantiate(gameManager.hpLabel);
            _lb.transform.SetParent(GameObject.Find("Canvas").transform);
            _lb.transform.SetAsFirstSibling();
            _lb.transform.localScale = Vector3.zero;
            _lb.transform.position = this.transform.position;
            // The shown value is truncated, so 34.9 displays as 34.
            _lb.GetComponent<UnityEngine.UI.Text>().text = ((int)_dmgCalculated).ToString();
            _lb.SetActive(true);
            float _timeDelay = Random.Range(0f, 0.7f);
            float _time = Random.Range(1.1f, 2.1f);
            // A hit larger than _currentDamage gets the larger yellow label.
            if (_dmg > _currentDamage)
            {
                iTween.ScaleTo(_lb, Vector3.one * 1.7f, _time * 0.5f);
                _lb.GetComponent<UnityEngine.UI.Text>().color = Color.yellow;
            }         
            else
            {
                iTween.ScaleTo(_lb, Vector3.one * 1.5f, _time * 0.5f);
            }
            iTween.ScaleTo(_lb, iTween.Hash("scale", Vector3.zero, "time", _time * 0.5f, "delay", _time * 0.5f));
            iTween.MoveTo(_lb, iTween.Hash("delay", _timeDelay, "position", _lb.transform.localPosition + Vector3.up * 150, "time", _time, "islocal", true));
            Destroy(_lb, 2.7f);
            // Health is clamped at 0 instead of going negative.
            if (health - _dmgCalculated >= 0)
            {
                health -= _dmgCalculated;
            }
            else
            {
                health = 0;
            }
            StopCoroutine("FadeHealthBar");
            StartCoroutine("FadeHealthBar", health);
            // _isDeath is set before Die, so any hit that arrives during the death delay is
            // stopped by the guard above.
            if (health <= 0 && !_isDeath)
            {
                _isDeath = true;
                Die();
            }
        }
    }

    /// <summary>
    /// Health comes in as an argument because this coroutine is started by name, which passes one
    /// parameter. It scales the bar's x to _hp/maxHealth over 0.2 s and hides the bar's parent
    /// after 2 s. Example: 30 of 120 gives an x scale of 0.25.
    /// </summary>
    public IEnumerator FadeHealthBar(float _hp)
    {
        healthBar.transform.parent.gameObject.SetActive(true);
        iTween.ScaleTo(healthBar, iTween.Hash("scale", new Vector3(_hp / maxHealth, 1, 1), "time", 0.2f));
        yield return new WaitForSeconds(2f);
        healthBar.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Increments the persistent MonsterKilled counter and reports the matching achievement. The
    /// first-kill report repeats for every kill from 1 to 99, and the stored flag limits its
    /// 150-point bonus to one grant. The 100, 500, 1000 and 5000 milestones fire only on those
    /// exact counts.
    /// </summary>
    public void Die()
    {
        // The count is written before it is read back, so the first death makes it 1.
        PlayerPrefs.SetInt("MonsterKilled", PlayerPrefs.GetInt("MonsterKilled", 0) + 1);
        int _monsterKilled = PlayerPrefs.GetInt("MonsterKilled", 0);
        if (_monsterKilled >= 1 && _monsterKilled < 100)
        {
            //unlocked first kill achievement
            Social.ReportProgress(AchievementKillMonster, 100.0f, (bool success) =>
            {
                // A failed report leaves the flag at 0, so a later kill within 1 to 99 can still
                // grant the 150 points.
                if (success && PlayerPrefs.GetInt(AchievementKillMonster, 0) == 0)
                {
                    gameManager.AddPoint(150);
                    PlayerPrefs.SetInt(AchievementKillMonster, 1);
                }
            });
        }
        else if (_monsterKilled == 100)
        {
            //unlocked 100 kill achievement
            Social.ReportProgress(Achievement100KillMonster, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(Achievement100KillMonster, 0) == 0)
                {
                    gameManager.AddPoint(2400);
                    PlayerPrefs.SetInt(Achievement100KillMonster, 1);
                }
            });
        }
        else if (_monsterKilled == 500)
        {
            //unlocked 500 kill achievement
            Social.ReportProgress(Achievement500KillMonster, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(Achievement500KillMonster, 0) == 0)
                {
                    gameManager.AddPoint(11200);
                    PlayerPrefs.SetInt(Achievement500KillMonster, 1);
                }
            });
        }
        else if (_monsterKilled == 1000)
        {
            //unlocked 1000 kill achievement
            Social.ReportProgress(Achievement1000KillMonster, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(Achievement1000KillMonster, 0) == 0)
                {
                    gameManager.AddPoint(28300);
                    PlayerPrefs.SetInt(Achievement1000KillMonster, 1);
                }
            });
        }
        else if (_monsterKilled == 5000)
        {
            //unlocked 5000 kill achievement
            Social.ReportProgress(Achievement5000KillMonster, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(Achievement5000KillMonster, 0) == 0)
                {
                    gameManager.AddPoint(144000);
                    PlayerPrefs.SetInt(Achievement5000KillMonster, 1);
                }
            });
        }
        // Boss achievements match the exact GameObject name. Any other name, including one with a
        // suffix, gets no boss report.
        if (gameObject.name == "CaveTroll")
        {
            Social.ReportProgress(AchievementKillCaveTroll, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(AchievementKillCaveTroll, 0) == 0)
                {
                    gameManager.AddPoint(800);
                    PlayerPrefs.SetInt(AchievementKillCaveTroll, 1);
                }
            });
        }
        else if (gameObject.name == "TrollLord")
        {
            Social.ReportProgress(AchievementKillTrollLord, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(AchievementKillTrollLord, 0) == 0)
                {
                    gameManager.AddPoint(1500);
                    PlayerPrefs.SetInt(AchievementKillTrollLord, 1);
                }
            });
        }
        else if (gameObject.name == "OrcChieftain")
        {
            Social.ReportProgress(AchievementKillOrcChieftain, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(AchievementKillOrcChieftain, 0) == 0)
                {
                    gameManager.AddPoint(1800);
                    PlayerPrefs.SetInt(AchievementKillOrcChieftain, 1);
                }
            });
        }
        else if (gameObject.name == "Balloon")
        {
            Social.ReportProgress(AchievementKillOrcBalloon, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(AchievementKillOrcBalloon, 0) == 0)
                {
                    gameManager.AddPoint(2300);
                    PlayerPrefs.SetInt(AchievementKillOrcBalloon, 1);
                }
            });
        }
        else if (gameObject.name == "FrostKing")
        {
            Social.ReportProgress(AchievementKillFrostKing, 100.0f, (bool success) =>
            {
                if (success && PlayerPrefs.GetInt(AchievementKillFrostKing, 0) == 0)
                {
                    gameManager.AddPoint(3500);
                    PlayerPrefs.SetInt(AchievementKillFrostKing, 1);
                }
            });
        }
        // Stops only the loops that were started by name. Coroutines started from an IEnumerator,
        // such as skill effects, run until their own conditions end.
        StopCoroutine("RandomAttack");
        StopCoroutine("Move");
        // With both flags true, FixedUpdate neither sets velocity nor switches the monster back to
        // running during the death delay.
        _isInRange = true;
        _forceMovement = true;
        healthBar.transform.parent.gameObject.SetActive(false);
        if (coreAnim != null)
        {
            coreAnim.speed = 1;
        }
        gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
        // The same layer FlashMove uses while the monster is faded out.
        gameObject.layer = 10;
        StartCoroutine(WaitToDie());
    }
}
