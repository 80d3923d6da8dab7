/*
 * A supporter with two timed skills, both run as coroutines and aimed at the monster nearest the
 * tower. SpecialSkill starts the summon: a gate opens, nearby ordinary enemies are pushed back,
 * small knights carrying this supporter's damage are spawned one by one, and the gate closes.
 * AirBladeSkill leaps the knight beside the target, fires a short-lived blade and returns it to
 * the position saved in Start. _isSummoning keeps an air blade from starting during a summon, and
 * _airBlading marks an air blade in progress.
 */
using UnityEngine;
using System.Collections;

public class Knight_Supporter : BaseSubcharacter
{
    public bool _isOnSummonSkill = true;
    public float summonCooldown = 10f;
    public Transform summonPoint;
    public int numberOfUnitSummoned = 3;
    public GameObject smallKnightPrefab;
    public GameObject gate;


    public bool _isOnAirBladeSkill = true;
    public float airBladeCooldown = 5f;
    

    //air blade part
    [SerializeField]
    private Transform _pointToGenProjectile;
    [SerializeField]
    private GameObject _airBladeObject;

    private Animator _animator;

    /// <summary>
    /// Position saved in Start; the air blade returns the knight here.
    /// </summary>
    private Vector3 firstPos;
    private Vector3 _gateRotation = new Vector3();

    private bool _airBlading = false;
    private bool _isSummoning = false;

    // Use this for initialization
    void Start()
    {
        firstPos = transform.position;
        _animator = GetComponent<Animator>();
    }

    public override void SpecialSkill()
    {
        if (!_isStun)
        {
            base.SpecialSkill();

            StartCoroutine(SummonSkill());
        }
    }

    IEnumerator SummonSkill()
    {

        // A zero position is treated as no target and excluded below. Range is measured from the
        // tower's target point, not from the knight.
        Vector3 _position = gameManager.GetNearestMonster(this.transform.position, monsterPool, false);
        if(gameManager._isStartedGame && !gameManager.isFinishGame && !_isStun)
            if((Vector3.Distance(gameManager.towerTargetPoint.transform.position, _position) <= AttackRange) && (_position != Vector3.zero))
            {
                _isSummoning = true;
                UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
                // Outside MainGame_Hell the gate opens by rotating to zero with its collider
                // enabled; in that scene it rises three units instead. The closing step below
                // mirrors whichever branch ran.
                if (scene.name != "MainGame_Hell")
                {
                    gate.GetComponent<BoxCollider2D>().enabled = true;
                    iTween.RotateTo(gate, Vector3.zero, 1);
                }
                else
                {
                    iTween.MoveTo(gate, iTween.Hash("position", (gate.transform.position + Vector3.up * 3), "time", 1f, "easetype", iTween.EaseType.linear, "islocal", false));
                }
                
                yield return new WaitForSeconds(0.3f);


                gameManager.smokeParticle.gameObject.SetActive(true);
                gameManager.smokeParticle.Play();

                MusicManager.instance.PlayOneShot(gameManager.battleClickSound);
                // Knockback applies only to tagged enemies within four units of the gate that use
                // the Normal move pattern, are not bosses and have a Rigidbody2D. Each gets a push
                // of 1000 along positive x.
                foreach (Transform _trans in monsterPool)
                {
                    if ((_trans.tag == "Enemy"))
                        if (Vector3.Distance(_trans.position, gate.transform.position) < 4)
                            if ((_trans.GetComponent<MonsterController>().movePattern == MonsterController.MovePattern.Normal))
                            {
                                if ((!_trans.GetComponent<MonsterController>()._isBoss) &&
                                (_trans.GetComponent<Rigidbody2D>() != null))
                                {
                                    _trans.GetComponent<Rigidbody2D>().AddForce(new Vector2(1000f, 0f));
                                }
                            }
                }

                yield return new WaitForSeconds(0.2f);
                _animator.Play("motined");

                // Knights arrive 1.5 s apart. With three units the summon spans 0.3 + 0.2 + 4.5 +
                // 1 = 6 s, and _isSummoning stays set throughout.
                for (int i = 0; i < numberOfUnitSummoned; i++)
                {
                    GameObject _smallKnight = Instantiate(smallKnightPrefab);
                    _smallKnight.GetComponent<Small_Knight_Supporter>().damage = this.damage;
                    _smallKnight.transform.localScale = Vector3.one * 0.5f;
                    _smallKnight.transform.position = summonPoint.position;
                    _smallKnight.SetActive(true);
                    yield return new WaitForSeconds(1.5f);
                }

                
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainGame_Hell")
                {
                    gate.GetComponent<BoxCollider2D>().enabled = false;
                    iTween.RotateTo(gate, new Vector3(0, 0, 75), 1);
                }
                else
                {
                    iTween.MoveTo(gate, iTween.Hash("position", (gate.transform.position + Vector3.down * 3), "time", 1f, "easetype", iTween.EaseType.linear, "islocal", false));
                }

                yield return new WaitForSeconds(1f);

                gameManager.smokeParticle.Stop();
                gameManager.smokeParticle.gameObject.SetActive(false);
                _isSummoning = false;
            }
    }

    IEnumerator AirBladeSkill()
    {
        _airBlading = true;
        Vector3 _position = gameManager.GetNearestMonster(this.transform.position, monsterPool, false);
        // Needs at least one child in monsterPool and no summon running. The range check compares
        // only x, because the target is moved onto the tower point's y and z.
        if ((monsterPool.childCount > 0) && (!_isSummoning))
        {
            if(Vector3.Distance(gameManager.towerTargetPoint.position, new Vector3(_position.x, gameManager.towerTargetPoint.position.y, gameManager.towerTargetPoint.position.z)) <= AttackRange)
            {
                _animator.Play("jump_tower");
                
                

                yield return new WaitForSeconds(0.3f);

                _animator.Play("drop");

                // Drops half a unit left of the target at a fixed ground height.
                transform.position = new Vector3(_position.x - 0.5f, -1.38f, 0f);

                yield return new WaitForSeconds(0.5f);
                _animator.Play("attack");

                yield return new WaitForSeconds(0.2f);

                AirBlade();
                

                // After the blade the knight waits 2 s, then jumps back and lands at firstPos, so
                // the whole move takes 3.5 s.
                yield return new WaitForSeconds(2f);
                _animator.Play("jump_lane");
                yield return new WaitForSeconds(0.5f);

                transform.position = firstPos;
                _animator.Play("drop");

                _airBlading = false;
            }
        }

        // Also clears the flag when no target qualified, so a failed attempt does not leave
        // _airBlading set.
        _airBlading = false;
    }

    void AirBlade()
    {
        GameObject _airBlade = Instantiate(_airBladeObject);
        _airBlade.transform.position = _pointToGenProjectile.transform.position;
        // Passes the knight's damage and the magical damage type to the projectile. The blade is
        // pushed right and removed 0.3 s later.
        _airBlade.GetComponent<ProjectileDetectCollision>().SetInfo(this.damage, 0f, 3f, (int)Monster.DAMAGE_TYPE.MAGICAL);
        _airBlade.SetActive(true);
        _airBlade.GetComponent<Rigidbody2D>().AddForce(new Vector2(500f, 0f));
        Destroy(_airBlade, 0.3f);
    }
}
