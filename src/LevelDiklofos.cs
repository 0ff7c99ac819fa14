/*
 * A lever whose handle the player drags between two local heights. While the handle moves, a toxic
 * cloud animation plays, the spider is marked toxic and, unless locked, sneezes. Pressing snaps
 * the handle to the top and Update makes it follow the pointer. Releasing starts a coroutine that
 * springs it back to the top. The cloud runs start, fixated loop, finish and then static, chained
 * through Spine Complete handlers. Each handler detaches the previous one so only one stage reacts
 * to a finished animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class LevelDiklofos : LevelObject
{
    [HideInInspector]
    public tk2dUIItem movingItem;
    [HideInInspector]
    public SkeletonAnimation graphix;
    [HideInInspector]
    public LevelSpider spider;


    private bool isUsingNow;
    /// <summary>
    /// World y of the pointer at press; the drag offset is measured from it.
    /// </summary>
    private float startClickPositionY;
    /// <summary>
    /// Pointer y in the previous frame, compared each frame to detect motion.
    /// </summary>
    private float lastClickPositionY;
    /// <summary>
    /// Handle world y right after the snap to the top at press.
    /// </summary>
    private float movingItemPosBeforeY;

    /// <summary>
    /// Allowed local y range of the handle, enforced by checkBorders every frame.
    /// </summary>
    private float topBorder = 1.2f;
    private float bottomBorder = 0.75f;

    private bool isMoving;
    /// <summary>
    /// True from beginAnimate until endToxic, so ongoing motion does not restart the start
    /// animation.
    /// </summary>
    private bool isAnimatedNow;

    public float delayAfterDisable = 1f;

    /// <summary>
    /// Makes sure endToxic is scheduled once per idle stretch, not on every finished loop.
    /// </summary>
    private bool willStop = false;

    public LevelDiklofos()
    {

    }

    // configurate from LevelItem
    public override void configurate()
    {

        base.configurate();
        // init of movingItem
        movingItem = transform.FindChild("moving_item").GetComponent<tk2dUIItem>();
        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        // Requires a sibling named "spider(Clone)" under the same parent.
        spider = transform.parent.FindChild("spider(Clone)").GetComponent<LevelSpider>();

        Debug.Log("mi " + movingItem.name);
        // Only the press is subscribed; the release is caught in Update through
        // Input.GetMouseButtonUp.
        movingItem.OnDown += onMouseDown;

        changeState("lever_static");
    }

    // on mouse down
    private void onMouseDown()
    {
        // Stops any running spring-back so it does not fight the new drag.
        StopCoroutine("moveToTopPosition");

        // The drag always begins from the top border, so movingItemPosBeforeY below records the
        // snapped position.
        movingItem.transform.localPosition = new Vector3(movingItem.transform.localPosition.x, topBorder, movingItem.transform.localPosition.z);

        isUsingNow = true;
        startClickPositionY = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).y;
        movingItemPosBeforeY = movingItem.transform.position.y;
        lastClickPositionY = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).y;
    }

    private void Update()
    {
        if (isUsingNow)
        {
            var currentMousePosY = tk2dCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition).y;

            // Handle y = y at press + (pointer now − pointer at press); press at 2.0 with handle
            // at 5.0 and pointer now at 1.7 gives 4.7, before checkBorders clamps the local y.
            movingItem.transform.position = new Vector3(movingItem.transform.position.x,
                                                                 movingItemPosBeforeY + currentMousePosY - startClickPositionY,
                                                                 movingItem.transform.position.z);

            // Any nonzero frame-to-frame pointer change counts as movement; holding still clears
            // isMoving, which checkIsMoving reads at the end of each cloud loop.
            if (Mathf.Abs(currentMousePosY - lastClickPositionY) > 0f)
            {
                isMoving = true;
                if (!isAnimatedNow)
                {
                    beginAnimate();
                }
            }
            else
            {
                isMoving = false;
            }

            lastClickPositionY = currentMousePosY;
        }

        if (isUsingNow && Input.GetMouseButtonUp(0))
        {
            if(isUsingNow)
            {
                // The handle returns to the top, and the cloud keeps going until checkIsMoving
                // sees no movement.
                StartCoroutine("moveToTopPosition");
            }

            isUsingNow = false;
            isMoving = false;
        }

        // Runs every frame, also while the spring-back coroutine moves the handle.
        checkBorders();
    }

    private void checkBorders()
    {
        if(movingItem.transform.localPosition.y > topBorder)
        {
            movingItem.transform.localPosition = new Vector3(movingItem.transform.localPosition.x,
                                                         topBorder,
                                                         movingItem.transform.localPosition.z);
        }


        if (movingItem.transform.localPosition.y < bottomBorder)
        {
            movingItem.transform.localPosition = new Vector3(movingItem.transform.localPosition.x,
                                                        bottomBorder,
                                                        movingItem.transform.localPosition.z);
        }
    }

    // begin animate
    private void beginAnimate()
    {
        // A restart cancels a pending end and detaches handlers left from the previous cycle, so
        // they cannot react to the start animation finishing.
        willStop = false;
        CancelInvoke("endToxic");
        graphix.state.Complete -= staticState;
        graphix.state.Complete -= checkIsMoving;

        isAnimatedNow = true;
        changeState("toxic_cloud_start", false);

        // The start animation is not looped; when it completes, the fixated loop takes over.
        graphix.state.Complete += afterBeginingAnimation;

        // isToxic is set even when the spider is locked; only its animation is skipped.
        spider.isToxic = true;

        PlaySound("Spider_Coughing");

        if(!spider.isLocked)
        {
            spider.setState("sneezes_start", false);
        }
    }

    private void afterBeginingAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Detaches itself so the switch to the fixated loop happens once per start.
        graphix.state.Complete -= afterBeginingAnimation;

        changeState("toxic_cloud_fixated");

        if (!spider.isLocked)
        {
            spider.setState("sneezes_fixated");
        }

        // From here checkIsMoving runs each time a fixated loop completes.
        graphix.state.Complete += checkIsMoving;
    }

    private void checkIsMoving(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if(isMoving == false)
        {
            if(!willStop)
            {
                // The cloud ends delayAfterDisable seconds after the first idle loop, unless
                // movement cancels it first.
                Invoke("endToxic", delayAfterDisable);
                willStop = true;
            }
        }
        else
        {
            CancelInvoke("endToxic");
            // Also drops staticState in case the finish stage was already reached.
            graphix.state.Complete -= staticState;

            willStop = false;
        }
    }

    private void endToxic()
    {   
        // Clearing this lets the next movement restart the cycle through beginAnimate.
        isAnimatedNow = false;

        changeState("toxic_cloud_finish", false);
        if (!spider.isLocked)
        {
            spider.setState("sneezes_finish", false);
        }

        // When the non-looping finish animation completes, staticState returns the lever and the
        // spider to rest.
        graphix.state.Complete += staticState;
    }

    private void staticState(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        changeState("lever_static");
        // The spider is set to statics whether or not it is locked.
        spider.setState("statics");

        spider.isToxic = false;
    }

    private IEnumerator moveToTopPosition()
    {
        var targetPosition = new Vector3(movingItem.transform.localPosition.x, topBorder, movingItem.transform.localPosition.z);

        while (true)
        {
            // 3 local units per second, so the full travel from 0.75 to 1.2 takes 0.15 s.
            movingItem.transform.localPosition = Vector3.MoveTowards(movingItem.transform.localPosition, targetPosition, Time.deltaTime * 3);

            // MoveTowards lands exactly on the target, so the equality test ends the loop.
            if (movingItem.transform.localPosition == targetPosition)
                break;

            yield return Time.deltaTime;
        }
    }

    private void changeState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        // Same animation and not forced: nothing happens, so a running loop is not restarted.
        if (graphix.AnimationName == name_in && !isHard)
            return;

        // The object is switched off while reconfiguring, and flipX is saved because Reset
        // rebuilds the skeleton.
        graphix.gameObject.SetActive(false);
        var isFlipX = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = isFlipX;
        graphix.gameObject.SetActive(true);
    }
}
