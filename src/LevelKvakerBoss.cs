/*
 * Drives a boss with three lives that moves between generated waypoints and alternates between
 * attacking and idling. After a one-second delay it greets, then cycles: an idle pose picked by
 * remaining lives, a timed attack that creates and launches fireballs, and movement driven by left
 * and right button notifications. A destroyed rocket not flagged toBoss re-arms the next attack.
 * RocketHittingBoss takes a life and plays a reaction; at zero lives, a death transition ends in a
 * fixed pose and a notification. The flags canAttack, canMoving and fireballsCreated gate each
 * stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using System;

public class LevelKvakerBoss : LevelObject
{
    private enum StateBoss
    {
        welcome,
        idle,
        attack,
        hit,
        dead
    }

    private StateBoss stateBoss;
    private SkeletonAnimation graphix;


    public int Live = 3;

    private int currentPos;
    /// <summary>
    /// Number of waypoints requested from the wave generator.
    /// </summary>
    private int MovingPoints = 5;

    /// <summary>
    /// Seconds between entering idle and launching the attack.
    /// </summary>
    [Range( 1, 5 )]public float TimeToAttack = 2;
    private bool canAttack=true;
    private bool isMoving;
    private bool canMoving;
    public float Speed= 4;
    private bool fireballsCreated;
    private bool fireworksCreated;

    private LevelWaveKvakerGenerator WaveGenerator;

    private Vector3 nextPoint;

#region public_var_region

    public int GetPos
    {
        get { return currentPos; }
    }

#endregion

    
    public override void configurate()
    {
        base.configurate();

        graphix = transform.FindChild("graphics").GetComponent<SkeletonAnimation>();
        NotificationCenter.getI.addCallback("button_left_pressed",  onButtonLeftPressed);
        NotificationCenter.getI.addCallback("button_right_pressed", onButtonRightPressed);
        NotificationCenter.getI.addCallback("destroy_rocket", onDestroyRocket);

        
        WaveGenerator = FindObjectOfType<LevelWaveKvakerGenerator>();
        WaveGenerator.initial();
        WaveGenerator.createWaypoints( MovingPoints );
        // Starts on the middle waypoint: with 5 waypoints, integer division gives index 2.
        currentPos = Mathf.FloorToInt( WaveGenerator.Waypoint.Count/2 );
        
        // Only x comes from the waypoint; y and z are kept.
        gameObject.transform.position = new Vector3( WaveGenerator.Waypoint[currentPos], transform.position.y, transform.position.z );

        canMoving = false;
        // The skeleton stays disabled until greeting runs, so nothing animates for the first
        // second.
        graphix.enabled = false;
        Invoke("wait", 1);

    }

    public override void addEventsToNotificationCenter()
    {
        base.addEventsToNotificationCenter();
    }

    protected override void removeEventsFromNotificationCenter()
    {
        base.removeEventsFromNotificationCenter();

        NotificationCenter.getI.removeCallback("button_left_pressed", onButtonLeftPressed);
        NotificationCenter.getI.removeCallback("button_right_pressed", onButtonRightPressed);
        NotificationCenter.getI.removeCallback("destroy_rocket", onDestroyRocket);
    }
    
    private void wait()   
    {
        greeting();
    }

    private void greeting()
    {
        if (stateBoss != StateBoss.welcome)
            stateBoss = StateBoss.welcome;

        PlaySound("Kvaker_Coming");
        graphix.enabled = true;
        setState("greeting", false);
        Invoke("hellosound", 2);
        // When the non-looping greeting ends, idle takes over.
        graphix.state.Complete += idle;
    }

    private void hellosound()
    {
        PlaySound("boss_laughter");
    }

    void idle(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        graphix.state.Complete -= idle;

        stateBoss = StateBoss.idle;
        
        // The idle pose follows remaining lives: 3, 2 and 1 pick variants 1, 2 and 3.
        if(Live == 3)
            setState("sitting_after_attack_1");
        else if(Live == 2)
            setState("sitting_after_attack_2");
        else if (Live == 1)
            setState("sitting_after_attack_3");

        // Because an attack sets canAttack false and fireballsCreated true, returning to idle
        // after it does not schedule another attack.
        if (canAttack && !fireballsCreated)
        {
            prepareToAttack();
        } 
    }

    void prepareToAttack()
    {
        Invoke("AttackingBob", TimeToAttack);
    }
    
    void AttackingBob()
    {
        // Set true again only by onDestroyRocket or RocketHittingBoss, so one attack runs per
        // cycle.
        canAttack = false;

        CreateFireballs();

        if (Live == 3)
            setState("attack_1", false);
        else if (Live == 2)
            setState("attack_2", false);
        else if (Live == 1)
            setState("attack_3", false);

        PlaySound("Kvaker_Attacking");
        graphix.state.Complete += idle;
        // Movement starts out locked and is first unlocked here.
        canMoving = true;

        // Fireballs are created first, then started a tenth of a second later through a
        // notification.
        Invoke("LauchFireballs",0.1f);
    }

    public void LauchFireballs()
    {
        NotificationCenter.getI.postNotification("start_fireballs");
    }

    public void LaunchRocket()
    {
        NotificationCenter.getI.postNotification("start_rocket");
    }

    private void CreateFireballs()
    {
        WaveGenerator.createFireball();
        fireballsCreated = true;
    }
    
    void onButtonLeftPressed(UnityEngine.Object sender_in)
    {
        if( !canMoving )
            return;

        // Leftward movement stops at index 0.
        if (currentPos > 0)
        {

            Debug.Log("MoveToLeft");
            currentPos--;
            moveTo();
        }
        else if (currentPos <= 0)
        {
            currentPos = 0;
            return;
        }
    }

    void onButtonRightPressed(UnityEngine.Object sender_in)
    {

        if( !canMoving )
            return;

        if (currentPos < MovingPoints)
        {
            Debug.Log("MoveToRight");
            currentPos++;
            moveTo();
        }

        else if (currentPos >= MovingPoints)
        {
            currentPos = MovingPoints;
            return;
        }
            
    }

    void onDestroyRocket(UnityEngine.Object sender_in)
    {
        // A rocket flagged toBoss returns early; any other destroyed rocket resets the flags and
        // schedules the next attack.
        if ((sender_in as LevelRocketForKvaker).toBoss)
        {
            Debug.Log("HIT TO BOSS");

            return;
        } 
       
        canAttack = true;
        canMoving = true;
        fireballsCreated = false;
        prepareToAttack();
        

    }

    /// <summary>
    /// Starts a new SmoothMove coroutine by name.
    /// </summary>
    private void moveTo()
    {
        StartCoroutine("SmoothMove");
    }

    IEnumerator SmoothMove()
    {
        while (true)
        {

            Vector2 platformSpeed = Vector2.right;
           
            // The target is recomputed on every step from currentPos, so a press during a move
            // changes the destination.
            nextPoint = new Vector3( WaveGenerator.Waypoint[currentPos], transform.position.y, transform.position.z);
            float distanceX = Mathf.Abs(transform.position.x - nextPoint.x);
            
            // Velocity is horizontal at Speed units, signed toward the target x; for example,
            // Speed 4 with the target to the left gives (-4, 0).
            platformSpeed.x = transform.position.x > nextPoint.x ? -platformSpeed.x : platformSpeed.x;
            platformSpeed *=  Speed;
            Debug.Log(platformSpeed);

            transform.rigidbody2D.velocity= platformSpeed;
            yield return Time.deltaTime;

            // Within 0.05 units, the body is stopped and snapped exactly onto the waypoint.
            if (Vector3.Distance(transform.position, nextPoint) <= 0.05f)
            {
                platformSpeed = Vector2.zero;
                transform.rigidbody2D.velocity = platformSpeed;
                transform.position = nextPoint;
                StopCoroutine("SmoothMove");
                break;
            }


        }
        Debug.Log("EndMove");
    }

    public void RocketHittingBoss()
    {
        PlaySound("Kvaker_Hitting");
        
        // Lives go 3, 2, 1, 0. The reaction animation loops, and idle replaces it when its first
        // loop completes.
        Live--;

        if (Live == 2)
            setState("reaction_to_the_punch_1");
        else if (Live == 1)
            setState("reaction_to_the_punch_2");
        else if (Live == 0)
        {
            // At zero lives no flags are reset and no idle is hooked, so no further attack is
            // scheduled.
            setState("death_transition");
            graphix.state.Complete += DeathBoss;
            return;
        }

        canAttack = true;
        canMoving = true;
        fireballsCreated = false;
        graphix.state.Complete += idle;
    }

    void DeathBoss(Spine.AnimationState state, int trackIndex, int loopCount)
    {
       graphix.state.Complete -= DeathBoss;
       setState("death_fixated");
       canAttack = false;
       canMoving = false;
       fireballsCreated = false;
       // Passes the boss itself as the sender.
       NotificationCenter.getI.postNotification("trigger_139_bob_enter", this);
    }

    /// <summary>
    /// Same restart routine as the other level objects: skipped if the animation is already current
    /// unless isHard is set, with the flip preserved across Reset.
    /// </summary>
    public void setState(string name_in, bool isLoop_in = true, bool isHard = false)
    {
        if (graphix.AnimationName == name_in && !isHard)
            return;

        graphix.gameObject.SetActive(false);

        bool flip = graphix.skeleton.flipX;
        graphix.loop = isLoop_in;
        graphix.AnimationName = name_in;
        graphix.Reset();
        graphix.skeleton.flipX = flip;

        graphix.gameObject.SetActive(true);
    }
}
