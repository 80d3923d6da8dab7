using UnityEngine;

/// <summary>
/// Short-lived landing zone: for one second, each enemy with a MonsterController that enters it
/// gets the cannon's effect.
/// </summary>
public class EffectOnLand : MonoBehaviour {
	public CanonController canon;
	public Projectile projectile;
	public int effectType;
	// Use this for initialization
	void Start () {
		Destroy (gameObject, 1f);
	}
	
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.transform.tag == "Enemy"
		    && col.transform.GetComponent<MonsterController> () != null
		    && canon != null) {
			// damage is read twice, so the absolute and normal damage come from two separate
			// rolls.
			canon.AddEffect(col.transform.GetComponent<MonsterController>(), transform.position, canon.damage, effectType, canon.damage);
		}

    }
}
