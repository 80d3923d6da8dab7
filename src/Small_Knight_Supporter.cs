/*
 * A melee ally that walks right until a raycast finds an Enemy-tagged monster close enough. It
 * then stops and runs Attack, which hits the target every attackSpeed seconds until the target
 * dies or leaves range. FixedUpdate drives movement and the _isInRange flag, and Attack reads that
 * flag to end its loop. Hit shows a floating damage label and shrinks the health bar. At zero
 * health it starts WaitToDie, which freezes the body, fires the death trigger and destroys the
 * object after 2.5 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Small_Knight_Supporter : BaseSubcharacter
{
    public GameObject healthBar;
    Animator _anim;
    bool _isDeath;
    public float health;
    bool _isAttacking;
    bool _isInRange;
    Transform _currentTarget;
    /// <summary>
    /// The engage distance between the knight and the raycast hit point.
    /// </summary>
    float range = 0.6f;
    void Start()
    {
        _anim = GetComponent<Animator>();
        PlayAnim("run");
        // Current health starts at the inherited hp, and the health bar scales by health/hp.
        health = hp;
    }

    void FixedUpdate()
    {
        // When the ray misses this step, hitPoint stays (0,0), so the distance checks below
        // measure to the origin.
        Vector2 hitPoint = new Vector2();
        int _layerMask = LayerMask.GetMask("Monster");
        // Casts 20 units right on the Monster layer only. The last hit stays in _currentTarget
        // after the ray stops hitting.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.right, 20, _layerMask);
        if (hit.collider)
        {
            _currentTarget = hit.transform;
            hitPoint = hit.point;
            Debug.DrawLine(transform.position, hit.point, Color.green);
        }
        if (!_isInRange && !_isDeath)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(1 * movementSpeed, 0);
            if (_currentTarget != null)
            {
                // Engages only when the hit is within 0.6, the tag contains "Enemy" and the knight
                // is alive. Stopping Attack by name before starting it keeps a single loop
                // running.
                if (Vector3.Distance(hitPoint, transform.position) < range && _currentTarget.tag.Contains("Enemy") && health > 0)
                {
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    GetComponent<Rigidbody2D>().isKinematic = true;
                    _isInRange = true;
                    StopCoroutine("Attack");
                    StartCoroutine("Attack");
                }
            }
            else
            {
                _isInRange = false;
            }
        }
        else if (Vector3.Distance(hitPoint, transform.position) >= range && !_isDeath)
        {
            _isInRange = false;
            _anim.Play("run");
        }
    }

    public void Die()
    {

        // Disabling the collider right away stops further contact. WaitToDie then also disables
        // the BoxCollider2D and freezes the body.
        GetComponent<Collider2D>().enabled = false;

        StartCoroutine(WaitToDie());
    }

    void PlayAnim(string _animName, bool _isLoop = true)
    {
        // Starts the state only if layer 0 is not already in it, so repeated calls do not restart
        // the animation.
        if (!_anim.GetCurrentAnimatorStateInfo(0).IsName(_animName))
        {
            _anim.Play(_animName);
        }
    }

    /// <summary>
    /// Attack all enemies that have raycast to monster
    /// </summary>
    /// <returns></returns>
    IEnumerator Attack()
    {
        PlayAnim("idle", false);
        while (_isInRange && !_isDeath)
        {
            Debug.Log("While Small Knight ");
            // Rechecked after the 0.5 s wind-up, because the target may have died or been
            // destroyed meanwhile.
            if (_currentTarget != null && !_currentTarget.GetComponent<MonsterController>()._isDeath)
            {
                GetComponent<Rigidbody2D>().isKinematic = true;
                PlayAnim("attack", false);
                yield return new WaitForSeconds(0.5f);
                if (_currentTarget != null && !_currentTarget.GetComponent<MonsterController>()._isDeath)
                {
                    _currentTarget.GetComponent<MonsterController>().Hit(damage, (int)Monster.DAMAGE_TYPE.PHYSICAL, damage);


                    // After a kill, the knight pauses 0.8 s and runs again if alive. The next pass
                    // then takes the else branch and leaves range.
                    if (_currentTarget.GetComponent<MonsterController>().health <= 0)
                    {
                        GetComponent<Rigidbody2D>().isKinematic = false;
                        _isAttacking = false;
                        yield return new WaitForSeconds(0.8f);
                        if (health > 0)
                        {
                            PlayAnim("run");
                        }
                    }
                }
                yield return new WaitForSeconds(attackSpeed);
            }
            else
            {
                GetComponent<Rigidbody2D>().isKinematic = false;
                _isAttacking = false;
                if (health > 0)
                {
                    PlayAnim("run");
                }
                // Clearing the flag ends this loop and lets FixedUpdate resume walking.
                _isInRange = false;
            }

        }
    }

    public void Hit(float _dmg)
    {
        if (!_isDeath)
        {
            healthBar.SetActive(true);
            healthBar.transform.parent.gameObject.SetActive(true);
            var mobHP = Instantiate(Resources.Load("HpLabel")) as GameObject;// the text displayed on damage dealt
            #region HpLabel

            // The label is parented to the object named "Canvas". It scales from 0 to 1.5, back to
            // 0 after 0.5 s, and rises 150 local units over 2 s. It is destroyed at 2.1 s, after
            // the tweens end.
            mobHP.transform.SetParent(GameObject.Find("Canvas").transform);
            mobHP.transform.localScale = Vector3.zero;
            mobHP.transform.position = transform.position;
            mobHP.GetComponent<Text>().text = ((int)_dmg).ToString();
            iTween.ScaleTo(mobHP, Vector3.one * 1.5f, 0.5f);
            iTween.ScaleTo(mobHP, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "delay", 0.5f));
            iTween.MoveTo(mobHP, iTween.Hash("position", mobHP.transform.localPosition + Vector3.up * 150f, "time", 2f, "islocal", true));
            Destroy(mobHP, 2.1f);
            #endregion
            health -= _dmg;
            healthBar.transform.parent.gameObject.SetActive(true);
            // The bar's x scale tweens to the remaining fraction: 30 of 120 gives 0.25.
            iTween.ScaleTo(healthBar, iTween.Hash("x", health / hp, "time", 0.5f));
            if (health <= 0)
            {
                // _isDeath is set before Die, so any later hits are ignored.
                _isDeath = true;
                Die();

            }
        }
    }

    IEnumerator WaitToDie()
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().gravityScale = 0;
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<Rigidbody2D>().isKinematic = true;
        _anim.SetTrigger("isDead");
        healthBar.transform.parent.gameObject.SetActive(false);
        yield return new WaitForSeconds(2.5f);
        Destroy(gameObject);
    }
}
