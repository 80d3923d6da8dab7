/*
 * A ranged supporter that fires at the monster nearest the tower. SpecialSkill, when the supporter
 * is not stunned, runs AutoAttack once. If the game is running and a target is in range,
 * AutoAttack plays the attack animation, prepares a fire bullet and launches it after 0.7 s.
 * UsingSkill casts a meteor shot and holds _isSkilling for its whole 2.3 s; AutoAttack fires
 * nothing during that time.
 */
using UnityEngine;
using System.Collections;

public class Magic_Supporter : BaseSubcharacter {

    public GameObject meteor;
    public GameObject fireBullet;
    public float cooldown = 5f;
    public bool isAutoAttack = true;
    public float delayForAnim;
    public Transform pointOfProjectile;

    private bool _isSkilling = false;
    private Vector3 _currentPos;

	// Use this for initialization
	void Start () {
        _currentPos = transform.position;
    }

    public override void SpecialSkill()
    {
        if (!_isStun)
        {
            base.SpecialSkill();
            StartCoroutine(AutoAttack());
        }
    }
	
    IEnumerator UsingSkill()
    {
        if (monsterPool.childCount > 0)
        {
            _isSkilling = true;
            transform.GetComponent<Animator>().Play("skill");
            yield return new WaitForSeconds(0.8f);
            GameObject newBomb = Instantiate(meteor);
            newBomb.transform.localScale = Vector3.one * 1f;
            newBomb.transform.position = transform.position + Vector3.up * 0.26f + Vector3.left * 0.05f;
            newBomb.SetActive(true);
            yield return new WaitForSeconds(1f);
            // The meteor is aimed and launched only when it has a Rigidbody2D; otherwise it stays
            // where it was placed.
            if (newBomb.GetComponent<Rigidbody2D>() != null)
            {
                Projectile _proj = newBomb.GetComponent<Projectile>();
                _proj. _damage = damage;
                _proj.transform.position = pointOfProjectile.position;
                _proj.targetPosition = gameManager.GetNearestMonster(transform.position, monsterPool, true);
                Vector3 _direction = (_proj.targetPosition - transform.position).normalized;
                // Vector3.Angle is unsigned, giving 0 to 180 degrees: for a target straight below,
                // the reversed direction points up and the angle is 0.
                float _angle = Vector3.Angle(Vector3.up, _direction * -1f);
                newBomb.transform.eulerAngles = new Vector3(0f, 0f, _angle);
                _proj.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction.x, _direction.y) * 500);
                newBomb.GetComponent<Rigidbody2D>().gravityScale = 0f;
                newBomb.GetComponent<Collider2D>().enabled = true;
            }
        }
        yield return new WaitForSeconds(0.5f);
        _isSkilling = false;
    }

    IEnumerator AutoAttack()
    {
        if (gameManager._isStartedGame && !gameManager.isFinishGame && !_isStun)
        {
            Vector3 _position = gameManager.GetNearestMonster(this.transform.position, monsterPool, true);
            if (monsterPool.childCount > 0)
            {
                if (!_isSkilling)
                {
                    // Range uses only the horizontal distance from the tower's target point, and a
                    // zero position counts as no target.
                    if ((Vector3.Distance(gameManager.towerTargetPoint.position, new Vector3(_position.x, gameManager.towerTargetPoint.position.y, gameManager.towerTargetPoint.position.z)) <= AttackRange) && (_position != Vector3.zero))
                    {
                        transform.GetComponent<Animator>().Play("attack");
                        GameObject newBomb = Instantiate(fireBullet.gameObject);
                        newBomb.transform.position = pointOfProjectile.position;
                        Projectile _proj = newBomb.GetComponent<Projectile>();
                        _proj.critChance = 0f;
                        _proj.transform.position = pointOfProjectile.position;
                        _proj._damage = damage;
                        _proj.targetPosition = _position;
                        // The direction is taken from the supporter's position when aiming, so a
                        // target that moves during the 0.7 s wait is not followed.
                        Vector3 _direction = (_proj.targetPosition - transform.position).normalized;
                        yield return new WaitForSeconds(0.7f);
                        // Gravity is switched off so the bullet travels in a straight line along
                        // the push of 300.
                        _proj.core.GetComponent<Rigidbody2D>().gravityScale = 0f;
                        newBomb.SetActive(true);
                        _proj.core.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction.x, _direction.y) * 300);
                    }
                }
                
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
