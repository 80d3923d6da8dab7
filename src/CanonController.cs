/*
 * Turns a held pointer into an aimed cannon shot and turns projectile hits into monster effects.
 * While the pointer is held, Update swings the barrel between zero and a maximum tilt. OnPointerUp
 * fires one or three projectiles with force scaled by that tilt, spends ammo kept in GameManager
 * and starts WaitToReload. _isHold and _isOnFire together gate aiming and firing. Projectiles get
 * a reference back to this controller, and EffectOnLand calls AddEffect, which deals damage and
 * attaches an effect component chosen by a numeric code.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Frictionless;


public class CanonController : MonoBehaviour
{

  public enum ProjectileType
  {
    NormalProjectile,
    IceProjectile,
    FireProjectile,
    SunrayProjectile,
    MagnetProjectile,
    TripleProjectile,
    ToxicProjectile,
    NuclearProjectile,
    RollingProjectile
  }
  public AudioClip soundOut;
  public ProjectileType projectileType;
  public GameManager gameManager;
  public AudioClip fireSound;
  public GameObject _pickItemEffect;
  public Material defaultMaterial;
  public Material[] effectMaterials;
  public Transform target;


  public Transform rightHandCanon;
  AudioSource _audioSource;
  // Canon Status
  public CanonData data;
  bool _isOnFire;
  Animator reloaderAnim;
  private CanonStatData _statData;
  /// <summary>
  /// Each read rolls a new value between the stat data's minimum and maximum, so two reads in one
  /// shot can differ.
  /// </summary>
  public float damage
  {
    get
    {
      return GameUtils.RollDamage(_statData.minDamage, _statData.maxDamage);
    }
  }
  public float critChance
  {
    get
    {
      return _statData.critRate;
    }
  }
  public float aoeRange
  {
    get
    {
      return _statData.aoeRange;
    }
  }
  private bool cooldownSound;
  public float effectAmount = 1f;
  public float effectExistTime = 3f;
  /// <summary>
  /// Needs data set beforehand; the Reloader and Canon_Controller objects are looked up as children
  /// of this object's grandparent.
  /// </summary>
  void Start()
  {
    _audioSource = GetComponent<AudioSource>();
    _statData = data.CurrentStatData;
    reloaderAnim = transform.parent.parent.FindChild("Reloader").GetComponent<Animator>();
    rightHandCanon = transform.parent.parent.FindChild("Canon_Controller").GetChild(0);

    // These calls overwrite the field initializers, so the values in use are max tilt 0.663, swing
    // speed 75, force 4.8 and gravity 1.0.
    OnSubmitMaxAngle();
    OnSubmitAngle();
    OnSubmitForce();
    OnSubmitGravity();

    //show sun ray device
    if (projectileType == ProjectileType.SunrayProjectile)
    {
      // The sunray device starts 5 units above the cannon and glides down to 2.5 units above over
      // 3 seconds; its damage is rolled once here.
      _supportDeviceOfSunray.transform.position = transform.position + Vector3.up * 5;
      _supportDeviceOfSunray.GetComponent<SunraySupportDevice>().SetInfo(damage, critChance, aoeRange);
      _supportDeviceOfSunray.gameObject.SetActive(true);
      iTween.MoveTo(_supportDeviceOfSunray.gameObject, transform.position + Vector3.up * 2.5f, 3);
    }
  }




  bool _isHold;
  public bool _isGenEnemy = true;


  //BUNCER PROJECTILE
  //the maxAngle is for maxAngle of the canon
  public void OnSubmitMaxAngle()
  {
    _maxAngle = 0.66300005f;
  }
  float _speedCanonRotation = 90;
  public void OnSubmitAngle()
  {
    _speedCanonRotation = 75;
  }
  float _canonForce = 7f;
  public void OnSubmitForce()
  {
    _canonForce = 4.8f;
  }
  float _maxAngle = 0.702f;
  float _bulletGravity = 1.2f;
  public void OnSubmitGravity()
  {
    _bulletGravity = 1.0f;
  }

  //angle speed
  float rotationAmount = 90f;
  /// <summary>
  /// localRotation.z is a quaternion component and not degrees; for a pure z rotation it equals
  /// sin(half the angle), so the 0.663 limit is about 83 degrees of tilt.
  /// </summary>
  void Update()
  {
    if (_isHold && !_isOnFire)
    {
      float _moveStep = rotationAmount * Time.deltaTime;
      // The step is taken before the direction flips, so the turn applies from the next frame.
      // rotationAmount starts at 90 until the first bound is hit, after which it is plus or minus
      // 75.
      if (transform.localRotation.z >= _maxAngle)
      {
        rotationAmount = _speedCanonRotation * -1;
      }
      else if (transform.localRotation.z <= 0)
      {
        rotationAmount = _speedCanonRotation;
      }

      transform.Rotate(0, 0, _moveStep);
      // The hand turns the opposite way, and only while the tilt is low.
      if (transform.localRotation.z <= 0.2f)
      {
        rightHandCanon.Rotate(0, 0, _moveStep * -1f);
      }

      if (GameManager.Level <= 5)
      {
        // Preview force, for example 4.8 * 20 * 0.5 = 48 at z 0.5, times the unnormalized target
        // offset; half of it goes to the trajectory drawer.
        float _temForce = (_canonForce * 20) * transform.localRotation.z;

        // bulletForce to vector
        Vector3 _myBulletForce = (target.position - transform.position) * _temForce;

        gameManager.setTrajectoryPoints(target.position, _myBulletForce / 2);
      }
    }

  }



  /// <summary>
  /// Aiming starts only if the current cannon slot still has ammo.
  /// </summary>
  public void OnPointerDown()
  {

    if (gameManager.canonBulletArrays[gameManager.currentCanonIndex] > 0)
    {
      gameManager.angleAnim.SetBool("isShow", true);

      
      _isHold = true;
    }
  }

  IEnumerator CoolDownSound()
  {
    yield return new WaitForSeconds(8);

    cooldownSound = false;
  }
  /// <summary>
  /// Releasing always stops aiming; a shot fires only when no reload is in progress and ammo
  /// remains.
  /// </summary>
  public void OnPointerUp()
  {
    _isHold = false;
    if (_isOnFire == false && gameManager.canonBulletArrays[gameManager.currentCanonIndex] > 0)
    {
      // The release sound plays at most once every 8 seconds; CoolDownSound clears the flag.
      if(cooldownSound == false)
      {
        cooldownSound = true;
        MusicManager.instance.PlayOneShot(soundOut);

        StartCoroutine(CoolDownSound());
      }

      

      //set bool to control
      _isOnFire = true;
      // The muzzle flash is cloned from a template under the grandparent and removed after one
      // second.
      Transform _fireEffect = Instantiate(transform.parent.parent.FindChild("Canon_Fire_Effect"));
      
      _fireEffect.gameObject.SetActive(true);
      _fireEffect.position = target.position;
      _fireEffect.eulerAngles = transform.eulerAngles;
      Destroy(_fireEffect.gameObject, 1.0f);
      
      
      ///control bullet left
      if (gameManager.currentCanonIndex > 0)
      {
        // Slot 0 never loses ammo here; only higher slots count down, and their button labels are
        // updated.
        gameManager.canonBulletArrays[gameManager.currentCanonIndex]--;
        //update button label
        gameManager.cannonBulletLabel[gameManager.currentCanonIndex].text = gameManager.canonBulletArrays[gameManager.currentCanonIndex].ToString();
      }
      // TripleProjectile fires three bullets, each weaker by the next offset; the offset array has
      // exactly three entries to match.
      int _projectileAmount = 1;
      if (projectileType == ProjectileType.TripleProjectile)
      {
        _projectileAmount = 3;
      }
      float[] _arrayForceOffset = { 0, -250, -500 };
      for (int i = 0; i < _projectileAmount; i++)
      {
        //generate bullet
        GameObject _bullet = Instantiate(gameManager.projectilePool.FindChild(projectileType.ToString()).gameObject);

        //set bullet position
        _bullet.transform.position = target.position;

        //set bullet info
        _bullet.GetComponent<Projectile>().SetInfo(damage, critChance, aoeRange, (int)data.damageType);

        //set collider
        _bullet.GetComponent<Projectile>().core.GetComponent<ProjectileDetectCollision>().canonController = this;
        _bullet.GetComponent<Projectile>().core.GetComponent<ProjectileDetectCollision>().gameManager = this.gameManager;

        // play the projectile sound effect
        _audioSource.PlayOneShot(fireSound);

        _bullet.SetActive(true);
        // Example at z 0.5: 4.8 * 1000 * 0.5 = 2400, then 2150 and 1900 for the triple shot.
        float _temForce = (_canonForce * 1000) * transform.localRotation.z + _arrayForceOffset[i];
        // Below a tilt of 0.1 every bullet gets a flat 500, which ignores the triple offsets.
        if (transform.localRotation.z < 0.1f)
        {
          _temForce = (500);

        }

       

        // bullets with their own rigidbody
        if (_bullet.GetComponent<Rigidbody2D>() != null)
        {

          _bullet.GetComponent<Rigidbody2D>().gravityScale = _bulletGravity;
          // The direction vector is not normalized, so the distance from the cannon to the target
          // also scales the push; this path uses an impulse.
          _bullet.GetComponent<Rigidbody2D>().AddForce(((target.position - transform.position) * _temForce), ForceMode2D.Impulse);
        }
        // bullets moved through their core
        else
        {
          _bullet.GetComponent<Projectile>().core.GetComponent<Rigidbody2D>().gravityScale = _bulletGravity;
          // Bullets without their own body push their core instead, with the default force mode
          // rather than an impulse.
          _bullet.GetComponent<Projectile>().core.GetComponent<Rigidbody2D>().AddForce(((target.position - transform.position) * _temForce));

        }
      }

      // The barrel and the hand return to zero after half a second, using unscaled time so that a
      // paused or slowed game still resets them.
      iTween.RotateTo(gameObject, iTween.Hash("rotation", Vector3.zero, "time", 0.5f, "delay", 0.5f, "ignoretimescale", true, "easetype", iTween.EaseType.linear));
      iTween.RotateTo(rightHandCanon.gameObject, iTween.Hash("rotation", Vector3.zero, "time", 0.4f, "delay", 0.5f, "ignoretimescale", true));
      //Wait to shot again
      StopCoroutine("WaitToReload");
      // The reload coroutine is what clears _isOnFire; without it the cannon could not fire again.
      StartCoroutine(WaitToReload());




    }
    // This is checked after firing, so the shot that empties the slot also shows the out-of-ammo
    // label.
    if (gameManager.canonBulletArrays[gameManager.currentCanonIndex] <= 0)
    {
      //spawn outofammo
      GameObject _go = Instantiate(gameManager.outOfAmmoLabel);
      // The clone goes under the template's parent at the back of the draw order and lives for one
      // second.
      _go.transform.SetParent(gameManager.outOfAmmoLabel.transform.parent);
      _go.transform.localScale = Vector3.one;
      _go.transform.SetAsFirstSibling();
      _go.gameObject.SetActive(true);
      Destroy(_go, 1f);
    }
  }

  #region Coroutine

  /// <summary>
  /// Firing is locked for about 0.6 seconds in total: 0.4 s before the reload animation and 0.2 s
  /// after it.
  /// </summary>
  IEnumerator WaitToReload()
  {
    if (GameManager.Level <= 5)
    {
      gameManager.HideGuideLines();
    }

    yield return new WaitForSeconds(0.4f);

    reloaderAnim.Play("ReloaderAnim");

    gameManager.angleAnim.SetBool("isShow", false);

    yield return new WaitForSeconds(0.2f);

    _isOnFire = false;

  }


  #endregion












  /// <summary>
  /// Effect codes: 0 physical hit, 1 ice at 80% damage, 2 fire, 3 nothing, 4 magnet, 5 physical hit
  /// that sets the effect flag, 6 toxic, 7 hit with damage type 2. The effect components clear
  /// _isTriggerEffect when they finish.
  /// </summary>
  public void AddEffect(MonsterController _monster, Vector3 _effectPos, float _absDmg, int _effectype, float _dmg)
  {
    switch (_effectype)
    {
      case 0: // None Special Effect..

        _monster.Hit(_dmg, (int)Monster.DAMAGE_TYPE.PHYSICAL, _absDmg);

        break;
      case 1: // Ice Effect - reduce monster speed for 3s
        _monster.Hit(_dmg * 0.8f, (int)Monster.DAMAGE_TYPE.MAGICAL, _absDmg * 0.8f);
        _monster.gameObject.AddComponent<IceEffect>();
        break;
      case 2:// Fire Effect - burn damage over time.
        _monster.Hit(_dmg, (int)Monster.DAMAGE_TYPE.MAGICAL, _absDmg);
        // Burn damage per tick is 30% of a newly rolled damage value, cut to an integer; for
        // example, a roll of 25 gives 7.
        _monster.gameObject.AddComponent<BurningEffect>().damage = (int)(0.3f * this.damage);
        break;
      case 3: // Sniper Drone Effect - no extra effect
        break;
      case 4:// Magnet Effect - attract enemies to the hit point
        MagnetEffect(_monster,_effectPos, _dmg);
        break;
      case 5:// Nuclear Effect
        _monster.Hit(_dmg, (int)Monster.DAMAGE_TYPE.PHYSICAL, _absDmg);
        _monster._isTriggerEffect = true;
        break;
      case 6:// Toxic Effect - poison damage over time
        // Toxic gives no direct hit, only ticks at 20% of a new roll cut to an integer.
        _monster.gameObject.AddComponent<ToxicEffect>().damage = (int)(0.2f * this.damage);
        break;
      case 7:// Steel Effect
        _monster.Hit(_dmg,2 , _absDmg);
        break;
      default:
        break;
     
    }
  }

  public void MagnetEffect(MonsterController _monster, Vector3 _effectPos, float _dmg)
  {
    if (_monster.gameObject != null)
    {
      // The magnet acts only when the hit point is more than 2.5 units from the cannon; closer
      // hits do nothing, not even damage.
      if (Vector3.Distance(transform.position, _effectPos )> 2.5f)
      {
        // Non-boss monsters slide horizontally to the hit point's x over one second, keeping their
        // own y and z; bosses only take the damage.
        if(!_monster._isBoss)
        iTween.MoveTo(_monster.gameObject, iTween.Hash("position", new Vector3 (_effectPos.x, _monster.transform.position.y, _monster.transform.position.z ),"islocal", false, "time", 1f));
        _monster.Hit(_dmg, (int)Monster.DAMAGE_TYPE.MAGICAL, 0);
      }
    }


  }
  IEnumerator SteelHit(MonsterController _monster)
  {
    yield return new WaitForSeconds(0.5f);

    _monster._isTriggerEffect = false;
  }
  /// <summary>
  /// Hides the sunray device if there is one, then destroys this cannon's parent object together
  /// with the cannon.
  /// </summary>
  public void SelfDestroy()
  {
    if (_supportDeviceOfSunray != null)
    {
      _supportDeviceOfSunray.gameObject.SetActive(false);
    }
    DestroyObject(gameObject.transform.parent.gameObject);
  }

  public SunraySupportDevice _supportDeviceOfSunray;


}
