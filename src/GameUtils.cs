/*
 * Static PlayerPrefs accessors for the two currencies, each returning the fixed default 969696969
 * until a value is saved, plus a damage roll.
 */
using UnityEngine;

public class GameUtils
{
    public static int Diamond
    {
        get
        {
            return PlayerPrefs.GetInt("Player_Dinamond", 969696969);
        }
        set
        {
            PlayerPrefs.SetInt("Player_Dinamond", value);
        }
    }

    public static int Gold
    {
        get
        {
            return PlayerPrefs.GetInt("Player_Gold", 969696969);
        }
        set
        {
            PlayerPrefs.SetInt("Player_Gold", value);
        }
    }

    /// <summary>
    /// Adds three draws of up to a third of the range each, so results lean toward the middle: min
    /// 10 and max 40 give draws of 0 to 10 and a result between 10 and 40, most often near 25.
    /// </summary>
    public static float RollDamage(int minDamage, int maxDamage)
    {
        float range = maxDamage - minDamage;
        float precision = 0f;

        int numberOfRoll = 3;

        for (int i = 0; i < numberOfRoll; i++)
        {
            precision += Random.Range(0, range / numberOfRoll);
        }
        return minDamage + precision;
    }
}
