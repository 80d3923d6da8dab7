/*
 * A device that, on Shoot, turns toward the target point and fires numberOfProjectiles physical
 * projectiles from pointBomb, 0.3 s apart. Each uses the damage, crit and area values from
 * SetInfo. After the burst it rotates back to zero after a 0.5 s delay. Start caches the
 * AudioSource used for the fire sound, so it must run before Shoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SunraySupportDevice : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        _audio = GetComponent<AudioSource>();
    }

    public GameObject pointBomb;
    public GameObject sunrrayProjectile;
    public AudioClip _fireSound;
    public int numberOfProjectiles = 1; // Số lượng đạn bắn 1 lần
    float damage;
    float critChance;
    float aoeRange;
    AudioSource _audio;

    public void Shoot(Vector3 _desPos)
    {
        // Using forward as the view axis and the target direction as up turns the device in the 2D
        // plane so its up axis points at the target.
        transform.rotation = Quaternion.LookRotation(Vector3.forward, _desPos - transform.position);
        // Stopping tweens first cancels a pending return rotation or shake left from an earlier
        // burst.
        iTween.Stop(gameObject);
        StartCoroutine(GenProjectiles(_desPos));
    }

    public void SetInfo(float _dmg, float _crit, float _aoe)
    {
        damage = _dmg;
        critChance = _crit;
        aoeRange = _aoe;
    }

    /// <summary>
    /// Instantiant projectile by number have been set
    /// </summary>
    /// <returns></returns>
    IEnumerator GenProjectiles(Vector3 _desPos)
    {
        var i = 0;
        while (i < numberOfProjectiles)
        {
            GameObject _obj = Instantiate(sunrrayProjectile);
            _obj.transform.position = pointBomb.transform.position;
            _obj.SetActive(true);
            // The direction is taken from the device's position, not the spawn point. The force is
            // that unit vector times 2000.
            Vector3 _direction = (_desPos - transform.position).normalized;
            iTween.ShakePosition(gameObject, new Vector3(-0.2f, 0, 0), 0.1f);

            Projectile _projScript = _obj.GetComponent<Projectile>();
            _projScript.SetInfo(damage, critChance, aoeRange, (int)Monster.DAMAGE_TYPE.PHYSICAL);

            _projScript.core.GetComponent<Rigidbody2D>().gravityScale = 0;
            _projScript.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction.x, _direction.y) * 2000);
            _audio.PlayOneShot(_fireSound);
            _obj.SetActive(true);
            // There is no wait after the last shot, so 3 projectiles span 0.6 s.
            if (i < numberOfProjectiles - 1)
            {
                yield return new WaitForSeconds(0.3f);
            }
            i++;
        }
        iTween.RotateTo(gameObject, iTween.Hash("rotation", Vector3.zero, "time", 0.4f, "delay", 0.5f));
    }
}
