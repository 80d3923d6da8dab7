/*
 * A generic upgrade track stored in PlayerPrefs: the key DATA_PREFIX plus dataName holds the index
 * into dataList of the level owned, or StartingValue when nothing is stored. CurrentStatData reads
 * that index, UpgradeStatData looks one entry ahead, and Upgrade writes the next index back.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BaseData<T> : ScriptableObject
{
    public string dataName;
    public Sprite presentImage;

    public List<T> dataList = new List<T>();
    public int StartingValue = -1;

    public virtual string DATA_PREFIX
    {
        get { return "DATA_PREFIX"; }
    }

    protected string key
    {
        get { return DATA_PREFIX + dataName; }
    }

    public T CurrentStatData
    {
        get
        {
            int index = PlayerPrefs.GetInt(key, StartingValue);
            // With the default StartingValue of -1, nothing is owned yet and default(T) is
            // returned.
            if (index < 0)
            {
                return default(T);
            }

            return dataList[index];
        }
    }

    public T UpgradeStatData
    {
        get
        {
            int upgradeIndex = UpgradeIndex;
            // Past the last entry there is no next level: with three entries and stored index 2,
            // UpgradeIndex is 3 and default(T) comes back.
            if (upgradeIndex > (dataList.Count - 1))
            {
                return default(T);
            }
            return dataList[upgradeIndex];
        }
    }

    public int UpgradeIndex
    {
        get{ return PlayerPrefs.GetInt(key, StartingValue) + 1; }
    }

    public void Upgrade()
    {
        PlayerPrefs.SetInt(key, UpgradeIndex);
    }
}
