using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of every box. The open box on top is kept in currentBaseBox, which the back key closes
/// first; when it closes, the box beneath it that is still open is the open box again.
/// </summary>
public class BaseBox : MonoBehaviour
{
    public static BaseBox currentBaseBox;
    private static readonly List<BaseBox> openBoxes = new List<BaseBox>();

    protected virtual void OnEnable()
    {
        openBoxes.Add(this);
        currentBaseBox = this;
    }

    protected virtual void OnDisable()
    {
        Close();
    }

    private void Close()
    {
        openBoxes.Remove(this);
        currentBaseBox = openBoxes.LastOrDefault(box => box != null);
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
        Close();
        Destroy(gameObject);
    }
}
