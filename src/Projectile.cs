/*
 * A lobbed shot. With isAutoMove set, the root moves linearly to targetPosition over lobTime,
 * while the child core rises lobHeight and falls back in two halves, so it traces an arc. SetInfo
 * stores the damage stats and forwards them to a ProjectileDetectCollision on core if one is
 * present. Contacts spawn explosionEffect and hit MonsterController enemies with a rolled damage.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public GameObject explosionEffect;
	public GameObject core;
	public float lobHeight = 20f;
	public float lobTime = 2f;
	public bool isAutoMove;
	public bool isAutoRotate;
	public Vector3 targetPosition;
	public Vector3 rotation;
	public float _damage = 1;
	public float critChance;
	public float aoeRange = 10;
	public int _dmgType;
	public iTween.LoopType loopType;

	void Start() {
		if (isAutoMove) {
			// With the defaults, the core rises 20 over 1 second, then drops 20 after a 1-second
			// delay, which matches the 2-second move. The object is destroyed at 2.1 seconds.
			iTween.MoveBy(core, iTween.Hash("y", lobHeight, "time", lobTime / 2, "easeType", iTween.EaseType.easeInCubic));
			iTween.MoveBy(core, iTween.Hash("y", -lobHeight, "time", lobTime / 2, "delay", lobTime / 2, "easeType", iTween.EaseType.easeOutCubic));
			iTween.MoveTo(gameObject, iTween.Hash("position", targetPosition, "time", lobTime, "easeType", iTween.EaseType.linear));
			Destroy(gameObject, lobTime + 0.1f);
		}
		if (isAutoRotate) {
			iTween.RotateTo(core, iTween.Hash("rotation", rotation, "time", lobTime, "easeType", iTween.EaseType.linear, "looptype", loopType));

		}
	}

	public void SetInfo(float _dmg, float _crit, float _aoe, int _type) {
		_damage = _dmg;
		critChance = _crit;
		aoeRange = _aoe;
		_dmgType = _type;
		if (core != null && core.GetComponent<ProjectileDetectCollision>() != null) {
			core.GetComponent<ProjectileDetectCollision>().SetInfo(_damage, critChance, aoeRange, _dmgType);
		}
	}

	void CleanUp()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99, so critChance is a percent: 0 never crits and 100
	/// always does. A crit doubles the damage and truncates, so 3.3 becomes 6. A normal hit keeps
	/// the unrounded 3.3.
	/// </summary>
	public float CalculateDamage() {
		float _result = 0;
		int _random = Random.Range(0, 100);
		if (_random < critChance) {
			_result = (int)(2 * _damage);
		} else {
			_result = _damage;
		}
		return _result;
	}

	/// <summary>
	/// Any collision ends the shot. An enemy is hit first, and the explosion is removed after 1
	/// second.
	/// </summary>
	void OnCollisionEnter2D(Collision2D col)
	{
		GameObject _explosion = GameObject.Instantiate(explosionEffect);
		_explosion.transform.position = transform.position;
		_explosion.SetActive(true);
		if (col.transform.tag == "Enemy" && col.transform.GetComponent<MonsterController>() != null) {
			col.transform.GetComponent<MonsterController>().Hit(CalculateDamage(), _dmgType, _damage);
		}
		Destroy(gameObject);
		Destroy(_explosion, 1f);
	}

	/// <summary>
	/// Only Land and Enemy react. Land lowers the explosion by one unit and ends the shot, while
	/// enemies take a hit and the shot passes through them.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col) {
		if (col.transform.tag == "Land" || col.transform.tag == "Enemy") {
			GameObject _explosion = GameObject.Instantiate(explosionEffect);
			_explosion.transform.position = transform.position;
			if (col.transform.tag == "Land") {
				_explosion.transform.position = _explosion.transform.position + Vector3.down;
			}
			_explosion.SetActive(true);
			if (col.transform.tag == "Enemy" && col.transform.GetComponent<MonsterController>() != null) {
				col.transform.GetComponent<MonsterController>().Hit(CalculateDamage(), _dmgType, _damage);
			}
			if (col.transform.tag == "Land") {
				Destroy(gameObject);
			}
			Destroy(_explosion, 1f);
		}
	}

	public void SetToTriggerProjectiles(bool _isTrigger) {
		if (transform.GetComponent<Collider2D>() != null) {
			transform.GetComponent<Collider2D>().isTrigger = true;
		} else if (core.GetComponent<Collider2D>() != null) {
			core.GetComponent<Collider2D>().isTrigger = true;
		}
	}
}
