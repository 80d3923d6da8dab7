using UnityEngine;

/// <summary>
/// The overlay and boxes shared by every scene, made once by StartScene and kept across loads.
/// </summary>
public static class Context
{
    public static Waiting Waiting { get; private set; }
    public static Confirm Confirm { get; private set; }
    public static InappBox InappBox { get; private set; }

    public static void Init()
    {
        // A second Init keeps what the first made; a destroyed object compares equal to null.
        if (Waiting != null)
        {
            return;
        }

        Waiting = Create<Waiting>();
        Confirm = Create<Confirm>();
        InappBox = Create<InappBox>();
    }

    /// <summary>
    /// Instantiates the prefab named after T, hidden and kept across scene loads.
    /// </summary>
    private static T Create<T>() where T : Component
    {
        var go = Object.Instantiate(Resources.Load("Valrerel/Prefabs/Boxs/" + typeof(T).Name) as GameObject);
        go.SetActive(false);
        Object.DontDestroyOnLoad(go);
        return go.GetComponent<T>();
    }
}
