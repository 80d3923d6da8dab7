using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Overlay shown while a scene or the in-app box loads; it hides itself once a scene has loaded.
/// </summary>
public class Waiting : MonoBehaviour
{
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void ShowWaiting()
    {
        gameObject.SetActive(true);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        gameObject.SetActive(false);
    }
}
