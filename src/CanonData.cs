/*
 * Cannon upgrade data: BaseData keyed under the CANON prefix with a damage type, plus
 * CanonStatData giving each level's cost, cap, damage range, area range and crit rate.
 */
using UnityEngine;

public enum DamageType
{
    Normal,
    AOE,
    Crit
}

[System.Serializable]
public class CanonData : BaseData<CanonStatData>
{
    public DamageType damageType;


    public override string DATA_PREFIX
    {
        get
        {
            return "CANON";
        }
    }
}

[System.Serializable]
public class CanonStatData
{
    public int goldCost;
    public int cap;
    public int minDamage;
    public int maxDamage;
    public float aoeRange;
    public float critRate;
}
