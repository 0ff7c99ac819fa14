/*
 * A Spine-animated door used as a level entrance, a level exit or a portal. configurate picks the
 * plate attachment, finds the trigger, lock collider and mask, then branches on isPortal. An
 * entrance can open for Bob after 2 s and closes when "bobIsEntered" is posted or Bob leaves its
 * trigger. An exit opens once Bob's sensor enters while he faces it. It then posts "bobMustEnter",
 * and when "bobIsExited" arrives it posts "level_completed" after the current animation and
 * delayBeforeComplete. A portal raises onDoorIn_evnt once it closes, and bobMustGoesOutFromPortal
 * lets Bob back out.
 */
using System;
using UnityEngine;
using Spine;

public class LevelEnterExit : LevelObject
{
    public const int EVENT_BOB_TO_ENTER = 0;
    public const int EVENT_BOB_TO_EXIT = 1;

    public const int EVENT_BOB_IS_ENTERED = 0;
    public const int EVENT_BOB_IS_EXITED = 1;

    public event Action<BobController> onDoorIn_evnt;
    public event Action<BobController> onDoorOut_evnt;

    [HideInInspector]
    [SerializeField]
    public bool isSnowPlate = false;

    [HideInInspector]
    [SerializeField]
    public bool isLandPlate = false;

    [HideInInspector]
    [SerializeField]
    public bool isLeft = true;

    [HideInInspector]
    [SerializeField]
    public bool isShowPart = true;

    public bool isExit = false;
    public bool toShowExitLabel = true;
    public float delayBeforeComplete = 0f;

    public bool isPortal = false;
    /// <summary>
    /// Set while this portal releases Bob, so the next close re-arms the entry trigger.
    /// </summary>
    private bool isExitPortal = false;

    [HideInInspector]
    public GameObject lockCollider;
    /// <summary>
    /// First child of "colliders"; the second child is lockCollider.
    /// </summary>
    private Collider2D exitCollider;

    private ColliderExtension colliderExtension;

    [HideInInspector]
    public SkeletonAnimation graphix;

    private BobController bob;

    GameObject mask;

    /// <summary>
    /// Chosen once in configurate and written again on every changeState.
    /// </summary>
    private string name_plate = String.Empty;

    public override void configurate()
    {
        base.configurate();

        exitCollider = transform.FindChild("colliders").GetChild(0).GetComponent<Collider2D>();
        colliderExtension = exitCollider.gameObject.GetComponent<ColliderExtension>();

        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();

        if(isShowPart)
        {
            // Snow only gives the snow plate and land only the land plate. Both or neither use the
            // skin name: skin "forest" gives "nd_forest".
            if (isSnowPlate && !isLandPlate)
            {
                name_plate = "nd_snow_door";
            }
            else if(isLandPlate && !isSnowPlate)
            {
                name_plate = "nd_land_door";
            }
            else if((!isSnowPlate && !isLandPlate)||(isSnowPlate && isLandPlate))
            {
                name_plate = "nd_" + graphix.skeleton.Skin.Name;
            }
          
            // Written to the slot data; changeState writes it again before each Reset.
            graphix.skeleton.Data.FindSlot("completion").AttachmentName = name_plate;
        }
        else
        {
            graphix.skeleton.Data.FindSlot("completion").AttachmentName = null;
        }

        lockCollider = transform.FindChild("colliders").GetChild(1).gameObject;

        mask = transform.FindChild("mask").gameObject;
        mask.SetActive(false);
        
        if(isPortal)
        {
            configurateAsPortal();
        }
        else
        {
            configurateAsEnterExit();
        }
    }

    private void configurateAsEnterExit()
    {
        var plate = transform.FindChild("plate").gameObject;
        // The label shows only on exits that ask for it.
        plate.SetActive(isExit && toShowExitLabel);
        // flip if is right exit
        plate.transform.localScale = isLeft ? new Vector3(1f, 1f, 1f) : new Vector3(-1f, 1f, 1f);

        if (isExit)
        {
            changeState("closed", false, true);

            colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
            mask.SetActive(false);
        }
        else
        {
            // On a fresh load with toOpenDoor, the door shows closed and opens for Bob 2 s later.
            // On a reload, or without the flag, it starts locked with the lock collider on.
            if (!GlobalScenesManager.instance.isReloaded && LevelParams.getInstance().toOpenDoor)
            {
                mask.SetActive(true);
                changeState("closed", false, true);
                Invoke("openForBob", 2f);
            }
            else
            {
                lockCollider.SetActive(true);
                changeState("locked", false, false);
                // The same 2-unit z shift that toClose applies to an entrance after Bob passes.
                transform.position += new Vector3(0f, 0f, 2f);
            }     
        }
    }

    private void openForBob()
    {
        changeState("opens_for_bob", false, true);
        // When the opening animation completes, closeDoorsAndLock switches to "lockable".
        graphix.state.Complete += closeDoorsAndLock;
        NotificationCenter.getI.addCallback("bobIsEntered", toClose);

        // Bob leaving the trigger also closes the door, 0.5 s later.
        colliderExtension.onColliderExit_evnt += onTriggerExit2D;
    }

    private void configurateAsPortal()
    {
        changeState("closed", false, true);

        colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;

        var pointer = transform.FindChild("pointer").gameObject;
        pointer.SetActive(isExit && toShowExitLabel);

        pointer.transform.localScale = isLeft ? new Vector3(1f, 1f, 1f) : new Vector3(-1f, 1f, 1f);
    }

    // remove events
    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        // Both are removed because toClose may be registered under either name.
        NotificationCenter.getI.removeCallback("bobIsEntered", toClose);      
        NotificationCenter.getI.removeCallback("bobIsExited", toClose);
    }

    private void onTriggerEnter2D(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" && 
            collider_in.transform.parent.name == "bob")
        {
            // prevent to open door when bob is not en in it
            if (collider_in.transform.parent.GetComponent<BobController>().isFlipped == isLeft)
            {
                // Facing away: polling continues through stay events, and onTriggerStay2D opens
                // the door once Bob faces it and his stopModificator is nonzero.
                colliderExtension.onColliderStay_evnt += onTriggerStay2D;
                return;
            }

            // Unsubscribing first makes the door open once per arming.
            colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;
             
            toOpen();
        }

        // A collider whose grandparent is named "Garlic" loses its Rigidbody2D and the collider
        // itself.
        if(collider_in.transform.parent.parent.name == "Garlic")
        {
            Destroy(collider_in.transform.parent.parent.GetComponent<Rigidbody2D>());
            Destroy(collider_in);
        }
    }

    private void onTriggerStay2D(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" &&
            collider_in.transform.parent.name == "bob")
        {
            // prevent to open door when bob is not en in it
            if (collider_in.transform.parent.GetComponent<BobController>().isFlipped == isLeft)
            {
                return;
            }

            // prevent from opening untill bob is stay
            if(collider_in.transform.parent.GetComponent<BobController>().stopModificator == 0)
            {
                return;
            }

            // Both handlers are dropped before opening so the door opens once.
            colliderExtension.onColliderStay_evnt -= onTriggerStay2D;
            colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;

            toOpen();
        }
    }

    private void onTriggerExit2D(Collider2D collider_in)
    {
        if (collider_in.name == "sensor" &&
            collider_in.transform.parent.name == "bob")
        {
            colliderExtension.onColliderExit_evnt -= onTriggerExit2D;
            // Bob is told he entered, and the door closes half a second later.
            collider_in.transform.parent.GetComponent<BobController>().entered();

            Invoke("closeAfterEnter", 0.5f);         
        }
    }

    private void closeAfterEnter()
    {
        toClose();
    }

    private void toOpen(System.Object sender_in = null)
    {
        // The mask stays on while the door is open; toClose turns it off.
        mask.SetActive(true);
        graphix.state.TimeScale = 1f;
        changeState("opens_for_bob", false, false);

        PlaySound("door");

        // Exits and portals ask Bob to go in, sending this door as the sender, and wait for
        // "bobIsExited" to close.
        if(isExit||isPortal)
        {
            NotificationCenter.getI.addCallback("bobIsExited", toClose);

            NotificationCenter.getI.postNotification("bobMustEnter", this);
        }    
    }

    private void toClose(System.Object sender_in = null)
    {
        mask.SetActive(false);

        if (isPortal)
        {
            // Re-arms the entry trigger that bobMustGoesOutFromPortal removed.
            if (isExitPortal)
            {
                colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
                isExitPortal = false;
            }

            graphix.state.Complete += bobComesToPortal;

            // The sender must be the BobController; the cast yields null for any other sender, and
            // bobComesToPortal then uses that value.
            bob = sender_in as BobController;
        }
        else 
        {
            if (!isExit)
            {
                graphix.state.TimeScale = 1f;
                transform.position += new Vector3(0f, 0f, 2f);
            }
            else
            {
                // An exit completes the level once the current animation ends.
                graphix.state.Complete += levelCompleted;
            }
        }

        // Every door except a portal turns its lock collider on when closing.
        if (!isPortal)
        {
            lockCollider.SetActive(true);
        }
    }

    private void closeDoorsAndLock(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= closeDoorsAndLock;

        changeState("lockable", false, false);
    }

    private void levelCompleted(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= levelCompleted;

        // After delayBeforeComplete, the call goes by name to the parameterless levelCompleted
        // below.
        Invoke("levelCompleted", delayBeforeComplete);
    }

    private void levelCompleted()
    {
        NotificationCenter.getI.postNotification("level_completed", this);
    }

    private void bobComesToPortal(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        bob.setActiveForPortal();

        if(onDoorIn_evnt != null)
        {
            // LevelDoorPortal listens here to hide Bob.
            onDoorIn_evnt(bob);
        }

        // Re-arms entry so the portal can take Bob again.
        colliderExtension.onColliderEnter_evnt += onTriggerEnter2D;
    }

    public void bobMustGoesOutFromPortal(BobController bob_in)
    {
       
        mask.SetActive(true);

        isExitPortal = true;

        bob = bob_in;
        // Bob stays hidden for 0.5 s while the door opens, then showBobInPortal shows him and sets
        // him walking out through this door.
        bob.gameObject.SetActive(false);

        colliderExtension.onColliderEnter_evnt -= onTriggerEnter2D;

        changeState("opens_for_bob", false, true);

        Invoke("showBobInPortal", 0.5f);

        // Closes when "bobIsEntered" is posted or when Bob's sensor leaves the trigger.
        NotificationCenter.getI.addCallback("bobIsEntered", toClose);
        colliderExtension.onColliderExit_evnt += onTriggerExit2D;
    }

    private void showBobInPortal()
    {
        bob.gameObject.SetActive(true);
        bob.setAsOutFromTheDoor(this);
    }

    // change animation without restart it, if name is same
    private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);

        var isFlipX = graphix.skeleton.flipX;

        // The plate is applied before Reset because Reset rebuilds the skeleton from the data.
        graphix.skeleton.Data.FindSlot("completion").AttachmentName = ( isShowPart ? name_plate : null );

        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlipX;

        graphix.gameObject.SetActive(true);
    }
}
