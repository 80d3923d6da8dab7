using UnityEngine;

/// <summary>
/// The settings box of the start screen and the map.
/// </summary>
public class MapSettingBox : BaseSettingBox
{
    /// <summary>
    /// One shared box object; Setup reactivates it rather than instantiating the prefab again.
    /// </summary>
    private static GameObject instance;

    public static MapSettingBox Setup()
    {
        if (instance == null)
            instance = Instantiate(Resources.Load("Valrerel/Prefabs/Boxs/MapSettingBox") as GameObject);

        instance.SetActive(true);

        return instance.GetComponent<MapSettingBox>();
    }
}
