using System;
using UnityEngine;

public class UIAchivementItem : MonoBehaviour
{
    /// <summary>
    /// NonSerialized keeps item out of the scene data, so it has to be set from code.
    /// </summary>
    [NonSerialized] public AchievementItem item;

    // Use this for initialization
    private void Start()
    {
    }
}
