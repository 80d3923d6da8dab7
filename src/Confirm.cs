using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message box kept across scenes by Context; it hides instead of being destroyed, to be reused.
/// </summary>
public class Confirm : BaseBox
{
    [SerializeField] private Text messageText;
    [SerializeField] private Button yesButton;
    [SerializeField] private Text yesText;
    [SerializeField] private Button noButton;
    [SerializeField] private Text noText;
    [SerializeField] private GameObject closeButton;

    /// <summary>
    /// Shows the message with the yes button only.
    /// </summary>
    public void AddMessageYes(string message, Action<object> onYes, object param, string yesLabel)
    {
        AddMessageYesNo(message, onYes, null, param, null, yesLabel, null, false);
        noButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the message with both buttons; each hides the box, then calls back with its param.
    /// </summary>
    public void AddMessageYesNo(string message, Action<object> onYes, Action<object> onNo, object yesParam,
        object noParam, string yesLabel, string noLabel, bool showCloseButton)
    {
        SetButton(yesButton, onYes, yesParam);
        SetButton(noButton, onNo, noParam);
        noButton.gameObject.SetActive(true);
        closeButton.SetActive(showCloseButton);

        messageText.text = message;
        yesText.text = yesLabel;
        noText.text = noLabel;
        gameObject.SetActive(true);
    }

    public override void OnClickCloseButton()
    {
        gameObject.SetActive(false);
    }

    private void SetButton(Button button, Action<object> callback, object param)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            callback?.Invoke(param);
        });
    }
}
