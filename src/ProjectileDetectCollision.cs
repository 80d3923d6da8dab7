/*
 * Handles contacts for the core of a cannon shot, using damage, crit and area from SetInfo or from
 * the parent Projectile. Depending on effectArea and isDamagedOnHit, a contact damages monsters in
 * a circle, hands them to CanonController.AddEffect, or hits a tower. Rolling shots survive their
 * first Land collision and end on the second. Other shots end through SelfDestroyed, which either
 * destroys the shot or leaves it as an inert body. Nuclear shots darken the background, hang in
 * the air for 1.5 seconds and flash back on impact.
 */
using UnityEngine;
using System.Collections;

public class ProjectileDetectCollision : MonoBehaviour
{
	/// <summary>
	/// These values are cast to int and passed as the effect type to AddEffect and EffectOnLand, so
	/// their order fixes those numbers.
	/// </summary>
	public enum EffectArea
	{
		None,
		Ice,
		Fire,
		Light,
		Magnet,
		Rolling,
		Toxic,
        Nuclear
	}

	public CanonController canonController;
	public GameManager gameManager;
	public GameObject explosionEffect_Air;
	/// <summary>
	/// Counts Land collisions for Rolling shots.
	/// </summary>
	float _countCollisionTriggered;
	[SerializeField]
	int _dmgType;
	public EffectArea effectArea;
	public bool isDamagedOnHit = true;
	[SerializeField]
	bool _selfDestroyed = true;

	/// <summary>
	/// These defaults hold until SetInfo runs. _critChance is a percent compared against a roll of
	/// 0 to 99.
	/// </summary>
	float _damage = 1;
	float _critChance = 10;
	float _aoeRange = 10;
	void Start() {
		if (transform.parent != null && transform.parent.GetComponent<Projectile>() != null) {
			// Projectile.SetInfo sets the parent's _damage to the same value it forwards here, so
			// a later Start leaves the damage unchanged.
			_damage = transform.parent.GetComponent<Projectile>()._damage;
		}
		if (effectArea == EffectArea.Nuclear) {
			StartCoroutine(WaitToNuclearEffect());
		}
	}
    /// <summary>
    /// The background fades to black over 1 second. The shot's velocity is then saved, and making
    /// the body kinematic holds it in place for 1.5 seconds while the Animator plays, after which
    /// the saved velocity is restored.
    /// </summary>
    IEnumerator WaitToNuclearEffect() {
		iTween.ColorTo(gameManager.background, Color.black, 1f);
        yield return new WaitForSeconds(1f);
        Vector2 _currentVelocity = GetComponent<Rigidbody2D>().velocity;
		GetComponent<Animator> ().enabled = true;
        GetComponent<Rigidbody2D>().isKinematic = true;
        yield return new WaitForSeconds(1.5f);
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = _currentVelocity;
    }

    public void SetInfo(float _dmg, float _crit, float _aoe, int _type) {
		_damage = _dmg;
		_critChance = _crit;
		_aoeRange = _aoe;
		_dmgType = _type;
		if (explosionEffect_Air != null) {
			// The effect scales with area: an aoe of 10 gives scale 1 and 25 gives 2.5.
			explosionEffect_Air.transform.localScale = Vector3.one * (_aoeRange / 10);
		}
	}

	float CalculateDamage()
	{
		float _result = 0;
		int _random = Random.Range(0, 100);
		if (_random < _critChance)
		{
			// A crit is 1.5 times damage, truncated, so a damage of 5 crits for 7.
			_result = (int)(1.5f * _damage);
		}
		else
		{
			_result = _damage;
		}
		return _result;
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (effectArea == EffectArea.Nuclear) {
			iTween.ColorTo(gameManager.background, Color.white, 0.5f);
			iTween.ShakeRotation(gameManager.gameObject, Vector3.one * 0.5f, 0.5f);
		}
		if (effectArea != EffectArea.Rolling) {
			GameObject _explosion = GameObject.Instantiate(explosionEffect_Air);
			_explosion.transform.position = transform.position;
			// Light shots leave their explosion instance inactive and fire the sunray support
			// device at the impact point instead.
			if (effectArea != EffectArea.Light) {
				_explosion.SetActive(true);
			}
			if (effectArea == EffectArea.Light) {
				canonController._supportDeviceOfSunray.Shoot(transform.position);
			}
			if (col.transform.tag == "Enemy" || col.transform.tag == "Land") {
				if (effectArea != EffectArea.Light) {
					if (!isDamagedOnHit) {
						// The radius is aoe * 0.08, so an aoe of 10 searches 0.8 units on the
						// Monster layer.
						Collider2D[] _colliders = Physics2D.OverlapCircleAll(transform.position, _aoeRange * 0.08f, LayerMask.GetMask("Monster"));
						if (effectArea != EffectArea.None) {
							foreach (Collider2D _col in _colliders) {
								if (_col.GetComponent<MonsterController>() != null) {
									canonController.AddEffect(_col.GetComponent<MonsterController>(), transform.position, _damage, (int)effectArea, CalculateDamage());
								}
							}
						} else {
							// With no effect, the monster nearest the impact takes full damage and
							// the rest take half. countTarget also counts non-monster colliders,
							// so target indexes _colliders. For example, with monsters at 0.3 and
							// 0.6, the first takes full damage.
							int countTarget = 0;
							int target = 0;
							float distance = 10f;
							foreach (Collider2D _col in _colliders) {
								if (_col.GetComponent<MonsterController>() != null) {
									float distanceTemp = Vector3.Distance(transform.position, _col.transform.position);
									if (distanceTemp < distance) {
										distance = distanceTemp;
										target = countTarget;
									}
								}
								countTarget++;
							}
							foreach (Collider2D _col in _colliders) {
								if (_col.GetComponent<MonsterController>() != null) {
									if (_col == _colliders [target]) {
										canonController.AddEffect(_col.GetComponent<MonsterController>(), transform.position, _damage, (int)effectArea, CalculateDamage());
									} else {
										canonController.AddEffect(_col.GetComponent<MonsterController>(), transform.position, _damage * 0.5f, (int)effectArea, CalculateDamage() * 0.5f);
									}
								}
							}
						}
					}
				}
				// This block is not gated on Light, so a Light shot with isDamagedOnHit set still
				// hits every monster in the radius.
				if (isDamagedOnHit) {
					Collider2D[] _colliders = Physics2D.OverlapCircleAll(transform.position, _aoeRange * 0.08f, LayerMask.GetMask("Monster"));
					foreach (Collider2D _col in _colliders) {
						if (_col.GetComponent<MonsterController>() != null) {
							_col.transform.GetComponent<MonsterController>().Hit(CalculateDamage(), _dmgType, _damage);
						}
					}
				}
			}
			else if (col.transform.tag.ToLower() == "tower") {
				if (effectArea != EffectArea.Light) {
					_explosion.transform.position = transform.position;
					_explosion.SetActive (true);
					if (gameManager != null) {
						gameManager.Hit (_damage);
					}
				}
			}
			else if (col.transform.tag == "TowerUnit") {
				if (effectArea != EffectArea.Light) {
					_explosion.transform.position = transform.position;
					_explosion.SetActive (true);
					if (col.transform.GetComponent<Small_Knight_Supporter> () != null) {
						col.transform.GetComponent<Small_Knight_Supporter> ().Hit (_damage);
					}
				}
			}
			else {
				if (effectArea != EffectArea.Light) {
					_explosion.transform.position = transform.position;
					_explosion.SetActive (true);
				}
			}
			Destroy(_explosion, 1f);
			// The collided object's name decides in SelfDestroyed whether a surviving shot freezes
			// in place.
			SelfDestroyed(col.transform.name);
		}
		else {
			// A Rolling shot ignores collisions other than Land. Each Land contact spawns a land
			// effect and damages monsters in the radius, and the second such contact ends the
			// shot.
			if (col.transform.tag == "Land") {
				_countCollisionTriggered++;
				GameObject _explosion = GameObject.Instantiate(explosionEffect_Air);
				if (_explosion.GetComponent<EffectOnLand>() != null) {
					_explosion.GetComponent<EffectOnLand>().canon = canonController;
					_explosion.GetComponent<EffectOnLand>().effectType = (int)effectArea;
				}
				Collider2D[] _colliders = Physics2D.OverlapCircleAll(transform.position, _aoeRange * 0.08f, LayerMask.GetMask("Monster"));
				foreach (Collider2D _col in _colliders) {
					if (_col.GetComponent<MonsterController>() != null) {
						_col.transform.GetComponent<MonsterController>().Hit(CalculateDamage(), _dmgType, _damage);
					}

				}
				_explosion.transform.position = transform.position + Vector3.down * 0.05f;
				_explosion.SetActive(true);
				Destroy(_explosion, 1f);
				if (_countCollisionTriggered >= 2) {
					SelfDestroyed(col.transform.name);
				}
			}
		}
	}

	/// <summary>
	/// When _selfDestroyed is set, the parent is destroyed if there is one, which removes the whole
	/// Projectile. Otherwise the shot stays as debris: it moves to layer 10, stops, falls under
	/// gravity 1, and this component is disabled so it stops reacting. A name containing "tower"
	/// also makes it kinematic.
	/// </summary>
	void SelfDestroyed(string _colName) {
		if (_selfDestroyed) {
			if (gameObject.transform.parent == null) {
				Destroy(gameObject);
			} else {
				Destroy(gameObject.transform.parent.gameObject);
			}
		} else {
			gameObject.layer = 10;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			if (_colName.ToLower().Contains("tower")) {
				GetComponent<Rigidbody2D>().isKinematic = true;
			}
			GetComponent<Rigidbody2D>().gravityScale = 1;
			GetComponent<ProjectileDetectCollision>().enabled = false;
		}
	}

	void OnTriggerEnter2D(Collider2D col) {
		if (col.transform.tag == "Enemy") {
			// Light and Magnet shots skip enemy triggers. For other shots, Hit and AddEffect each
			// make their own crit roll.
			if (effectArea != EffectArea.Light && effectArea != EffectArea.Magnet) {
				if (explosionEffect_Air != null) {
					GameObject _explosion = GameObject.Instantiate(explosionEffect_Air);
					_explosion.transform.position = transform.position;
					_explosion.SetActive(true);
					Destroy(_explosion, 1f);
				}
				if (col.transform.GetComponent<MonsterController>() != null) {
					col.transform.GetComponent<MonsterController>().Hit(CalculateDamage(), _dmgType, _damage);
					if (canonController != null) {
						canonController.AddEffect(col.transform.GetComponent<MonsterController>(), transform.position, _damage, (int)effectArea, CalculateDamage());
					}
				}
			}
		}
		// On Land, non-Light shots apply only AddEffect to monsters in the radius, not a direct
		// Hit. The shot or its parent is then destroyed, whatever _selfDestroyed says.
		if (col.transform.tag == "Land") {
			if (effectArea != EffectArea.Light) {
				GameObject _explosion = GameObject.Instantiate(explosionEffect_Air);
				_explosion.transform.position = transform.position + Vector3.down * 0.05f;
				_explosion.SetActive(true);		
				Collider2D[] _colliders = Physics2D.OverlapCircleAll(transform.position, _aoeRange * 0.08f, LayerMask.GetMask("Monster"));
				Debug.Log("Count2: " + _colliders.Length);
                foreach (Collider2D _col in _colliders)
                {
                    if (_col.GetComponent<MonsterController>() != null)
                    {
                        canonController.AddEffect(_col.GetComponent<MonsterController>(), transform.position, _damage, (int)effectArea, CalculateDamage());
                    }
                }
                Destroy(_explosion, 1f);
				if (gameObject.transform.parent == null) {
					Destroy(gameObject);
				} else {
					Destroy(gameObject.transform.parent.gameObject);
				}
			}
		}
	}

}
