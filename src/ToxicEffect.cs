using UnityEngine;
using System.Collections;


/// <summary>
/// Poison effect: it shows a toxic visual and deals magical damage in ticks, then clears the
/// monster's effect flag.
/// </summary>
public class ToxicEffect : BaseEffect
{
	private float _count = 0.0f;
	void Start()
	{
		_monster = gameObject.GetComponent<MonsterController>();
		StartCoroutine(AddEffect());
	}
	public override IEnumerator AddEffect()
	{
		GameObject _toxicEffect = Instantiate(Resources.Load("ToxicEffect")) as GameObject;
    _toxicEffect.transform.SetParent (_monster.transform);
    _toxicEffect.transform.localPosition = Vector3.zero + Vector3.down * 0.2f;
		yield return new WaitForSeconds(1f);
    Destroy(_toxicEffect, 7f);
    // _count goes 0, 2, 4, 6, so there are four hits at about 1, 3, 5 and 7 seconds; the visual is
    // removed 8 seconds after it appears.
    while (_count < 7f)
		{
			_monster.Hit(damage, (int)Monster.DAMAGE_TYPE.MAGICAL, 0);
			yield return new WaitForSeconds(2);
			_count += 2;
		}
    _monster._isTriggerEffect = false;
  }
}
