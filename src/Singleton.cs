using UnityEngine;

/// <summary>
/// The one T of the game: the one in the scene, or a new one kept across scene loads.
/// </summary>
public class Singleton<T> where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is found or made again.
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                    Object.DontDestroyOnLoad(go);
                }
            }
            return instance;
        }
    }
}
