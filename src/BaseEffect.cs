/*
 * Base for timed monster effects: Start caches the host's MonsterController, and subclasses
 * override AddEffect, whose default only waits one second.
 */
using UnityEngine;
using System.Collections;

public class BaseEffect : MonoBehaviour
{

    public float duration;
    public float damage;
    protected MonsterController _monster;
    // Use this for initialization
    void Start()
    {
        _monster = gameObject.GetComponent<MonsterController>();
    }

    public virtual IEnumerator AddEffect()
    {
        yield return new WaitForSeconds(1);
    }

}
