/*
 * Turns a tk2dUIItem into a level button: a press raises onPressed_evnt, posts the configured
 * notification with a sound and swaps the graphics to a down sprite or animation. Return buttons
 * post a second notification on release and restore their look, while other buttons drop their
 * handlers and respond once. Notifications named in levelItem can switch the button active or
 * inactive, which also enables or disables its tk2dUIItem.
 */
using UnityEngine;

public class BaseUIItem : LevelObject
{
    public string onDownSpriteName;

    [HideInInspector]
    [SerializeField]
    public string DefaultSprite;

    public bool isReturnButton;
    public bool isAnimated;

    [HideInInspector]
    public UI_TouchClickZone touchItemUtil = null;

    private string onUpSpriteName;
    public bool isActive = true;

    /// <summary>
    /// Both pairs reuse 0 and 1 because they index different arrays, sendEvents for button events
    /// and ownEvents for incoming ones.
    /// </summary>
    public const int EVENT_BUTTON_IS_PRESSED = 0;
    public const int EVENT_BUTTON_IS_UNPRESSED = 1;

    public const int EVENT_TO_ACTIVE = 0;
    public const int EVENT_TO_UNACTIVE = 1;

    public event System.Action<BaseUIItem> onPressed_evnt;

    void Start()
    {
        configurate();
    }

    public override void configurate()
    {
        base.configurate();

        touchItemUtil = GetComponent<UI_TouchClickZone>();

        GetComponent<tk2dUIItem>().OnDown += pressed;
        GetComponent<tk2dUIItem>().OnHoverOver += onMouseOver;
        GetComponent<tk2dUIItem>().OnHoverOut += onMouseOut;

        // Applies the inspector isActive state so the cursor and input match it from the start.
        if (isActive)
            toActive(this);
        else
            toUnactive(this);
    }

    public override void addEventsToNotificationCenter()
    {
        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
        }
        if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
        {
            NotificationCenter.getI.addCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
        }
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        if (!levelItem.isEventsObject)
            return;

        if (levelItem.ownEventsEnable[EVENT_TO_ACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_ACTIVE], toActive);
        }
        if (levelItem.ownEventsEnable[EVENT_TO_UNACTIVE])
        {
            NotificationCenter.getI.removeCallback(levelItem.ownEvents[EVENT_TO_UNACTIVE], toUnactive);
        }
    }

    //------------

    private void pressed()
    {
        if (onPressed_evnt != null)
            onPressed_evnt(this);

        if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_PRESSED])
        {
            PlaySound("ButtonUser_Down");

            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_PRESSED], this);
        }

		if( isAnimated ) {
			transform.FindChild("graphics").GetComponent<SkeletonAnimation>().AnimationName = "down";
			transform.FindChild("graphics").GetComponent<SkeletonAnimation>().Reset();
		} else {
        	// The current sprite name is saved so unpressed can restore it on a return button.
        	onUpSpriteName = transform.FindChild("graphics").GetComponent<tk2dSprite>().CurrentSprite.name;
        	transform.FindChild("graphics").GetComponent<tk2dSprite>().SetSprite(onDownSpriteName);
		}

        // Non-return buttons detach their press handlers here, so they respond to a single press;
        // return buttons hook OnUp, which unpressed removes again, giving one release per press.
        if (!isReturnButton)
        {
            GetComponent<tk2dUIItem>().OnUp -= unpressed;
            GetComponent<tk2dUIItem>().OnDown -= pressed;
            GetComponent<tk2dUIItem>().OnHoverOut -= onMouseOut;
        }
        else
        {
            GetComponent<tk2dUIItem>().OnUp += unpressed;
        }

        // The cursor stays an arrow while pressed; unpressed sets it back to a hand only for
        // return buttons.
        touchItemUtil.cursorState = "arrow";
    }

    private void unpressed()
    {
        if (levelItem.sendEventsEnable[EVENT_BUTTON_IS_UNPRESSED])
        {
            NotificationCenter.getI.postNotification(levelItem.sendEvents[EVENT_BUTTON_IS_UNPRESSED], this);
        }

        GetComponent<tk2dUIItem>().OnUp -= unpressed;

        if (isReturnButton)
        {
			if( isAnimated ) {
				transform.FindChild("graphics").GetComponent<SkeletonAnimation>().AnimationName = "up";
				transform.FindChild("graphics").GetComponent<SkeletonAnimation>().Reset();
			} else {
	            transform.FindChild("graphics").GetComponent<tk2dSprite>().SetSprite(onUpSpriteName);
			}

            touchItemUtil.cursorState = "hand";
        }
    }

    private void toActive(UnityEngine.Object sender_in)
    {
        isActive = true;

        touchItemUtil.cursorState = "hand";

        GetComponent<tk2dUIItem>().enabled = true;
    }

    private void toUnactive(UnityEngine.Object sender_in)
    {
        isActive = false;

        touchItemUtil.cursorState = "arrow";

        GetComponent<tk2dUIItem>().enabled = false;
    }

    private void onMouseOver()
    {
    }

    private void onMouseOut()
    {
        // Restores the hand cursor on hover out unless the left button went down this frame or the
        // button is inactive.
        if (!Input.GetMouseButtonDown(0) && isActive)
            touchItemUtil.cursorState = "hand";
    }
}
