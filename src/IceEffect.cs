using UnityEngine;
using System.Collections;

/// <summary>
/// Slow effect: it halves the monster's speed for three seconds, tints its sprite blue with an ice
/// visual, then puts back the speed and the white color and clears the effect flag.
/// </summary>
public class IceEffect : BaseEffect
{
  float _maxSpeed;
    // Use this for initialization
    void Start()
    {
        _monster = gameObject.GetComponent<MonsterController>();
    // The speed is captured when the component starts, and that value is what gets restored at the
    // end.
    _maxSpeed = _monster.Speed;
    StartCoroutine(AddEffect());
    }

    public override IEnumerator AddEffect()
  {
    GameObject _iceEffect = Instantiate(Resources.Load("IceEffect")) as GameObject;
    _iceEffect.transform.SetParent(_monster.transform);
    _iceEffect.transform.localPosition = Vector3.zero + Vector3.down * 0.2f;
    Destroy(_iceEffect, 3f);

    _monster.Speed = _maxSpeed * 0.5f;
    // Monsters without coreAnim are still slowed but not tinted.
    if (_monster.coreAnim != null)
    {
      _monster.coreAnim.GetComponent<SpriteRenderer>().color = new Color(0.25f, 0.9f, 1, 0.9f);
    }
    yield return new WaitForSeconds(3f);
    _monster.Speed = _maxSpeed;
    if (_monster.coreAnim != null)
    {
      _monster.coreAnim.GetComponent<SpriteRenderer>().color = Color.white;
    }
    _monster._isTriggerEffect = false;
  }
}
