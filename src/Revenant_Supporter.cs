/*
 * A supporter that, when its special skill fires and it is not stunned, runs a burst of up to
 * numberInAturn magical shots at the nearest monster. Each shot is a fresh Projectile whose
 * collision core is given the game manager. The hand is turned toward the target and the shot is
 * pushed with a fixed force. UsingSkill sets attack speed to 30% and doubles crit chance for
 * duration seconds, then restores the values cached in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Revenant_Supporter : BaseSubcharacter {
    public Projectile bullet;
    public int numberInAturn;
    public float delayForAnim;
    public bool isUseSkill;
    public Transform pointBullet;
    public Transform hand;
    Vector3 _currentPos;
    float _maxAttackSpeed;
    float _maxCritChance;
    public float duration = 10;
    /// <summary>
    /// Caches the inspector values so UsingSkill can restore them after its boost.
    /// </summary>
    void Start() {
        _maxCritChance = critChance;
        _maxAttackSpeed = attackSpeed;
        _currentPos = transform.position;
    }
    public override void SpecialSkill() {
        if(!_isStun) {
            base.SpecialSkill();
            StartCoroutine(AutoAttack());
        }
    }
    IEnumerator UsingSkill() {
        attackSpeed = _maxAttackSpeed * 0.3f;
        critChance = _maxCritChance * 2;
        yield return new WaitForSeconds(duration);
        attackSpeed = _maxAttackSpeed;
        critChance = _maxCritChance;
    }
    IEnumerator AutoAttack() {
        if(!_isStun && gameManager._isStartedGame && !gameManager.isFinishGame) {
            int i = 0;
            while(i < numberInAturn) {
                // Vector3.zero from this lookup is treated as no target by the check below.
                Vector3 _position = gameManager.GetNearestMonster(transform.position, monsterPool, true);
                if(monsterPool.childCount > 0) {
                    // Range is measured along x only, because the target is projected onto the
                    // tower point's y and z. The target must also lie beyond a fixed x threshold.
                    if(Vector3.Distance(gameManager.towerTargetPoint.position, new Vector3(_position.x, gameManager.towerTargetPoint.position.y, gameManager.towerTargetPoint.position.z)) <= AttackRange && _position != Vector3.zero && _position.x > -3.86f) {
                        transform.GetComponent<Animator>().Play("attack");
                        int _rd = UnityEngine.Random.Range(0, 100);
                        // The projectile is placed and configured now but launched only after the
                        // delayForAnim + 0.1 s wait, once gravity on its core is off.
                        GameObject newBomb = Instantiate(bullet.gameObject);
                        newBomb.transform.position = pointBullet.position;
                        Projectile _proj = newBomb.GetComponent<Projectile>();
                        _proj.core.GetComponent<ProjectileDetectCollision>().gameManager = gameManager;
                        _proj.transform.position = pointBullet.position;
                        _proj.SetInfo(damage, critChance, 1, (int)Monster.DAMAGE_TYPE.MAGICAL);
                        _proj.targetPosition = _position;
                        Vector3 _direction = (_proj.targetPosition - transform.position).normalized;
                        // Vector3.Angle is unsigned (0 to 180): the sign of the direction's y turns
                        // the hand up for a target above and down for one below.
                        var _angle = Vector3.Angle(Vector3.right, _direction);
                        hand.eulerAngles = new Vector3(0, 0, _angle * (_direction.y > 0 ? 1 : -1));
                        yield return new WaitForSeconds(delayForAnim + 0.1f);
                        _proj.core.GetComponent<Rigidbody2D>().gravityScale = 0;
                        newBomb.SetActive(true);
                        // The normalized direction times 1000 keeps launch strength the same at
                        // any distance.
                        _proj.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction.x, _direction.y) * 1000);
                    }
                }
                // The half-second wait and the counter advance even when no target qualifies, so a
                // turn lasts at least numberInAturn × 0.5 s.
                yield return new WaitForSeconds(0.5f);
                i++;
            }
        }
    }
}
