/*
 * Tracks tiered achievements in PlayerPrefs: each group keeps its progress count under its
 * groupName and the total already claimed under CLAIM plus groupName.
 * AchievementGroup.GetPresentAchivement reads both keys to pick the group's current tier and flag
 * whether it can be claimed. Achievement matches a key against groupName and forwards lookups,
 * increments and claims to that group. The isCompleted and canClaim flags are not serialized and
 * are set by that scan or by a claim, so GetPresentAchivement has to run before canClaim is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Achievement : ScriptableObject
{
    public const string CLAIM = "Claim_";
    public const int DEFAULT_VALUE = 0;

    public List<AchievementGroup> achievemenGrouptList = new List<AchievementGroup>();

    /// <summary>
    /// One entry per group, in list order; a group with no tiers adds null.
    /// </summary>
    public List<AchievementItem> GetAchivementItemList()
    {
        List<AchievementItem> _listAchivementItem = new List<AchievementItem>();
        foreach (AchievementGroup _group in achievemenGrouptList)
        {
            _listAchivementItem.Add(_group.GetPresentAchivement());
        }
        return _listAchivementItem;
    }

    /// <summary>
    /// A key that names no group returns DEFAULT_VALUE, even if PlayerPrefs holds a value for it.
    /// </summary>
    public int GetAchivementProgress(string key)
    {
        foreach(AchievementGroup _group in achievemenGrouptList)
        {
            if(_group.groupName.CompareTo(key) == 0)
                return PlayerPrefs.GetInt(key, DEFAULT_VALUE);
        }
        return DEFAULT_VALUE;
    }

    public int GetClaimAchivementProgress(string key)
    {
        foreach (AchievementGroup _group in achievemenGrouptList)
        {
            if (_group.groupName.CompareTo(key) == 0)
                return PlayerPrefs.GetInt(CLAIM + key, DEFAULT_VALUE);
        }
        return DEFAULT_VALUE;
    }

    /// <summary>
    /// A key that matches no group changes nothing; if several groups share the name, the amount is
    /// added once per match.
    /// </summary>
    public void IncreaseAchivementProgress(string key, int numberIncreasement = 1)
    {
        foreach (AchievementGroup _group in achievemenGrouptList)
        {
            if (_group.groupName.CompareTo(key) == 0)
            {
                int _progress = PlayerPrefs.GetInt(key, DEFAULT_VALUE) + numberIncreasement;
                PlayerPrefs.SetInt(key, _progress);
            }
        }
    }

    /// <summary>
    /// Stores the claimed tier's total, not the progress. With tiers 10 and 50, progress 60 and
    /// nothing claimed, the claim writes 10, and the next scan returns the 50 tier with canClaim
    /// true.
    /// </summary>
    public void ClaimAchivementProgress(string key)
    {
        foreach (AchievementGroup _group in achievemenGrouptList)
        {
            if (_group.groupName.CompareTo(key) == 0)
            {
                AchievementItem _presentAchivement = _group.GetPresentAchivement();
                if (_presentAchivement.canClaim)
                {
                    _presentAchivement.isCompleted = true;
                    PlayerPrefs.SetInt(CLAIM + key, _presentAchivement.total);
                }
            }
        }
    }
}

[Serializable]
public class AchievementGroup
{
    public string groupName;
    public List<AchievementItem> achievementList = new List<AchievementItem>();

    /// <summary>
    /// Walks tiers in list order. A tier whose total is at or below the claimed value becomes
    /// completed; the first tier that is not completed is returned, with canClaim set when progress
    /// reaches its total. If every tier is completed the last one is returned, and an empty list
    /// returns null.
    /// </summary>
    public AchievementItem GetPresentAchivement()
    {
        int _claimAchivement = PlayerPrefs.GetInt(Achievement.CLAIM + groupName, Achievement.DEFAULT_VALUE);
        int _progressAchivement = PlayerPrefs.GetInt(groupName, Achievement.DEFAULT_VALUE);

        AchievementItem _itemGroup = null;
        foreach (AchievementItem _item in achievementList)
        {
            _itemGroup = _item;

            if ((_itemGroup.total <= _claimAchivement))
                _itemGroup.isCompleted = true;

            if (!_itemGroup.isCompleted)
            {
                if (_itemGroup.total <= _progressAchivement)
                {
                    _itemGroup.canClaim = true;
                }
                else
                {
                    _itemGroup.canClaim = false;
                }
                return _itemGroup;
            }
        }
        return _itemGroup;
    }
}

[Serializable]
public class AchievementItem
{
    public string name;
    public string description;
    public int total;
    public int bonus;
    [NonSerialized]
    public bool isCompleted;
    [NonSerialized]
    public bool canClaim;
}
