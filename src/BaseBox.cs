using UnityEngine;

/// <summary>
/// Base of every box. The open box is kept in currentBaseBox, which the back key closes first.
/// </summary>
public class BaseBox : MonoBehaviour
{
    public static BaseBox currentBaseBox;

    protected virtual void OnEnable()
    {
        currentBaseBox = this;
    }

    protected virtual void OnDisable()
    {
        if (currentBaseBox == this)
        {
            currentBaseBox = null;
        }
    }

    private void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// Call when click on close button
    /// </summary>
    public virtual void OnClickCloseButton()
    {
        DestroyBox();
    }

    protected void DestroyBox()
    {
        if (currentBaseBox == this)
        {
            currentBaseBox = null;
        }
        Destroy(gameObject);
    }
}
