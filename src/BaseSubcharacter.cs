using UnityEngine;

/// <summary>
/// Once the cooldown runs out, Update calls SpecialSkill by itself, and the base SpecialSkill
/// starts the cooldown again. With cooldownTime 5 the skill fires about every 5 seconds.
/// </summary>
public class BaseSubcharacter : MonoBehaviour {
  public Transform monsterPool;
  public float damage;
  public float critChance;
  public float attackSpeed;
  public GameManager gameManager;
  public int hp;
  public int AttackRange;
  public int AoeRange;
  public float cooldownTime;
  [SerializeField]
  private Type subCharacterType;
  public float movementSpeed;
  public float armor;
  public float magicResist;

  protected bool _isCooldown;
  protected float _currentCooldown;
  protected bool _isStun;

  enum Type
  {
    Summoner,
    Knight,
    Archer,
    Magic
  }
  // Use this for initialization
  void Start()
  {
    Init();
  }

  //init status
  public virtual void Init()
  {
   
  }

  //use for other objects
  public void Stun(bool _stun)
  {
    _isStun = _stun;
  }

  /// <summary>
  /// Overrides must call the base to start the cooldown again. If they don't, _currentCooldown
  /// stays at or below zero and the skill fires every frame.
  /// </summary>
  public virtual void SpecialSkill()
  {
    _isCooldown = true;
    _currentCooldown = cooldownTime;
  }
  void Update()
  {
    if(_currentCooldown > 0)
    {
      _currentCooldown -= Time.deltaTime;
    }
    else
    {
      _isCooldown = false;
      SpecialSkill();
    }
  }

  void OnCollisionEnter2D(Collision2D coll)
  {
    if (coll.gameObject.tag == "Enemy")
    {
      TakeDamage();
    }
  }
  public void TakeDamage()
  {
    
  }
}
