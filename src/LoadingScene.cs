/*
 * Loads scenes in two stages. The static LoadScene records the target name and switches to the
 * loading scene. The LoadingScene component there shows a random tip, loads the target
 * asynchronously, waits, and fades the overlay. It then activates the loaded scene in Single mode,
 * or unloads the loading scene in Additive mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LoadingScene : MonoBehaviour {

    [Header("Loading Visuals")]
    public Text loadingText;
    public Image fadeOverlay;

    [Header("Loading Settings")]
    public LoadSceneMode loadSceneMode;
    public ThreadPriority loadThreadPriority;
    /// <summary>
    /// Static so the target name survives the switch from LoadScene to the new instance's Start.
    /// </summary>
    public static string sceneToLoad = "Start";
    private static string  loadingSceneName = "Loading";


    [Header("Other")]
    private AsyncOperation operation;
    private Scene currentScene;

    [Header("Timing Settings")]
    public float waitOnLoadEnd = 0.25f;
    public float fadeDuration = 0.25f;

    public static void LoadScene(string levelName)
    {
        // Low priority applies while the loading scene itself loads. StartOperation later replaces
        // it with loadThreadPriority.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        sceneToLoad = levelName;
        SceneManager.LoadScene(loadingSceneName);
    }

    void Start()
    {
        // With an empty target nothing is loaded, and the loading scene stays.
        if (string.IsNullOrEmpty(sceneToLoad))
            return;
        currentScene = SceneManager.GetActiveScene();
        StartCoroutine(LoadAsync(sceneToLoad));
    }

    IEnumerator LoadAsync(string levelName)
    {
        ShowLoadingVisuals();
        FadeIn();
        // Waiting one frame lets the tip and overlay render before the async load starts.
        yield return null;
        StartOperation(levelName);
        float lastProgress = 0.0f;
        while (!DoneLoading())
        {
            yield return null;
            if (!Mathf.Approximately(operation.progress, lastProgress))
            {
                lastProgress = operation.progress;
            }
        }
        ShowCompletionVisuals();
        yield return new WaitForSeconds(waitOnLoadEnd);
        FadeOut();
        yield return new WaitForSeconds(fadeDuration);

        if (loadSceneMode == LoadSceneMode.Additive)
        {
            // In Additive mode the target is already loaded beside this scene, so the loading
            // scene captured in Start is unloaded.
            SceneManager.UnloadScene(currentScene.name); //destroy current scene
        }
        else
        {
            operation.allowSceneActivation = true;
        }
    }

    private void StartOperation(string levelName)
    {
        Application.backgroundLoadingPriority = loadThreadPriority;
        operation = SceneManager.LoadSceneAsync(levelName, loadSceneMode);
        if (loadSceneMode == LoadSceneMode.Single)
        {
            // Holding activation keeps the old scene visible until the fade-out has finished.
            operation.allowSceneActivation = false;
        }
    }

    private bool DoneLoading()
    {
        // With activation held, Unity stops a Single load at progress 0.9 and never reports
        // isDone, so 0.9 counts as loaded. Additive loads wait for isDone.
        return (loadSceneMode == LoadSceneMode.Additive && operation.isDone) ||
                (loadSceneMode == LoadSceneMode.Single && operation.progress >= 0.9f);
    }

    void FadeIn()
    {
        // Sets the shader's _Value to 1. FadeOut tweens it from 1 down to 0.2 over fadeDuration.
        fadeOverlay.material.SetFloat("_Value", 1.0f);
    }

    void FadeOut()
    {
        float value = 1;
        DG.Tweening.DOTween.To(
              () => { return value; },
              (float x) =>
              {
                  value = x;
                  fadeOverlay.material.SetFloat("_Value", value);
              },
              0.2f,
              fadeDuration);
    }
    /// <summary>
    /// Get random description for each loading
    /// </summary>
    private string[] _descriptions = new string[]
    {
        "Complete Levels to Unlock New Cannons and Heroes.",
        "Learn to switch between Cannons.",
        "Replay Completed levels.",
        "Use everything you got in Battles.",
        "Don't waste Ammo.",
        "Upgrade, upgrade, upgrade."
    };
    void ShowLoadingVisuals()
    {
        // The int overload of Random.Range excludes its upper bound, so any of the six tips can be
        // picked.
        loadingText.text = _descriptions[Random.Range(0,_descriptions.Length)];
    }

    void ShowCompletionVisuals()
    {
        loadingText.text = string.Empty;
    }
}
