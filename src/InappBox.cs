using UnityEngine;

/// <summary>
/// The in-app box, kept across scenes by Context; it hides instead of being destroyed.
/// </summary>
public class InappBox : BaseBox
{
    public static InappBox Setup()
    {
        Context.InappBox.Show();
        return Context.InappBox;
    }

    /// <summary>
    /// Shows the box and takes down the waiting overlay shown while it loaded.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        Context.Waiting.gameObject.SetActive(false);
    }

    public override void OnClickCloseButton()
    {
        gameObject.SetActive(false);
    }
}
