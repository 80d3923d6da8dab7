/*
 * Base menu scene that keeps a gold label in sync through a message router and maps the Escape key
 * to closing the open box or going back. Awake rebuilds the service container, subscribes the
 * label handler and then sends the current gold once, so the label is filled as soon as the scene
 * starts.
 */
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

public class BaseUIMenuScene : MonoBehaviour
{
    [SerializeField]
    private Text _goldText;
    protected virtual void Awake()
    {
        // Resetting first drops services registered by the previous scene before the router is
        // registered again.
        ServiceFactory.Instance.Reset();
        ServiceFactory.Instance.RegisterSingleton<MessageRouter>();
        ServiceFactory.Instance.Resolve<MessageRouter>().AddHandler<UpdateMoneyMessage>(HandleUpdateMoneyCommand);
        // The handler is added above so that this first message already reaches the label.
        ServiceFactory.Instance.Resolve<MessageRouter>().RaiseMessage(new UpdateMoneyMessage { Gold = GameUtils.Gold });
    }

    protected virtual void Update()
    {
        //back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the top box if one is open; the scene's back action runs only when no
            // box is open.
            if (BaseBox.currentBaseBox != null)
            {
                BaseBox.currentBaseBox.OnClickCloseButton();
            }
            else
            {
                OnClickBackButton();
            }
        }
    }

    public virtual void OnClickBackButton()
    {
        
    }

    public void OnClickBuyInApp()
    {
        Context.Waiting.ShowWaiting();
        InappBox.Setup();
    }

    public void ShowNotEnoughGold()
    {
        Context.Confirm.AddMessageYes("You don't have enough gold!", null, null, "OK");
    }

    /// <summary>
    /// A scene without a gold label still gets messages, and the null check simply ignores them.
    /// </summary>
    protected void HandleUpdateMoneyCommand(UpdateMoneyMessage updateCommand)
    {
        if (_goldText != null)
        {
            _goldText.text = updateCommand.Gold.ToString();
        }
    }
}
