/*
 * Supporter upgrade data: BaseData keyed under the SUPPORTER prefix with a description, plus
 * SupporterStatData giving each level's cost, damage range, speed, range and defenses.
 */
using UnityEngine;

[System.Serializable]
public class SupporterData : BaseData<SupporterStatData>
{
    public string decription;

    public override string DATA_PREFIX
    {
        get
        {
            return "SUPPORTER";
        }
    }
}

[System.Serializable]
public class SupporterStatData
{
    public int goldCost;
    public int minDamage;
    public int maxDamage;
    public float attackSpeed;
    public int attackRange;
    public bool isTransform;
    public int hitPoint;
    public int armor;
    public int resist;
}
