/*
 * Holds the cannon and supporter data lists that UpgradeShopView passes to its views.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShopModel : MonoBehaviour
{
    public List<CanonData> canonModelList = new List<CanonData>();
    public List<SupporterData> supporterModelList = new List<SupporterData>();
}
