/*
 * CustomImageEffect passes each rendered camera image through EffectMaterial when one is set, in
 * edit mode too. Whale hides its image, waits waitTime seconds, then reappears at a random stored
 * local position and plays whaleDive. WhaleTransition starts that sequence each time its animator
 * state is entered, and caches the Whale found on the animator's object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Frictionless;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CustomImageEffect : MonoBehaviour
{
    public Material EffectMaterial;

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if (EffectMaterial != null)
        {
            Graphics.Blit(src, dst, EffectMaterial);
        }
    }
}

public class Whale : MonoBehaviour {

    [SerializeField]
    private Image image;

    [SerializeField]
    private float waitTime = 5;
    [SerializeField]
    private List<Vector3> appearPositionList = new List<Vector3>();

    public void AddCurrentPosition()
    {
        // Positions are collected through this method, and the reappearance below picks from them.
        appearPositionList.Add(transform.localPosition);
    }

    public void AppearRandom(Animator animator)
    {
        StartCoroutine(PlayAnim(animator));
    }

    private IEnumerator PlayAnim(Animator animator)
    {
        image.enabled = false;
        yield return new WaitForSeconds(waitTime);
        image.enabled = true;
        transform.localPosition = appearPositionList.GetRandomElement();
        animator.Play("whaleDive");
    }
}

public class WhaleTransition : StateMachineBehaviour
{
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_whale == null)
        {
            _whale = animator.GetComponent<Whale>();
        }
        _whale.AppearRandom(animator);
    }

    private Whale _whale;
}
