using UnityEngine;
using System.Collections;


/// <summary>
/// Burn effect added to a hit monster: it shows a fire visual and deals magical damage over time,
/// then clears the monster's effect flag.
/// </summary>
public class BurningEffect : BaseEffect {
	private float _count = 0.0f;
	// Use this for initialization
	void Start () {
		_monster = gameObject.GetComponent<MonsterController>();
		StartCoroutine (AddEffect());
	}


	public override IEnumerator AddEffect()
	{
    GameObject _fireEffect = Instantiate(Resources.Load("FireEffect")) as GameObject;
    _fireEffect.transform.SetParent(_monster.transform);
    _fireEffect.transform.localPosition = Vector3.zero + Vector3.down * 0.2f;
   
    Destroy(_fireEffect,6f);
		yield return new WaitForSeconds (1f);
		// With _count going 0, 2, 4, there are three hits at about 1, 3 and 5 seconds; at 6 the
		// loop ends, matching the 6-second visual.
		while (_count < 5f) {
			_monster.Hit (damage, (int)Monster.DAMAGE_TYPE.MAGICAL, 0);
			yield return new WaitForSeconds (2f);
			_count += 2f;
		}
		_monster._isTriggerEffect = false;

	}
}
