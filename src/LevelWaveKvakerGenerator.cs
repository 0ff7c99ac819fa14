/*
 * Spawns the hazards for the Kvaker boss wave along a row of x positions spread evenly between 0.8
 * and 6.6. createWaypoints fills that row, and createFireball drops fireballs on all but one
 * position, leaving a gap chosen from Bob's slot and facing. Once every fireball is gone, Update
 * drops one firework on a random slot, avoiding Bob's slot, and tells the boss to launch its
 * rocket. initial must run first so the boss and Bob objects are found.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LevelWaveKvakerGenerator : MonoBehaviour {
    GameObject boss;
	GameObject bob; 
    public GameObject fireworks;
    public GameObject fireball;


    bool isFireballsCreated;
    float[] range = new float[2] { 0.8f, 6.6f };
    List<float> waypoints = new List<float>();
   

    public void initial() {
        boss = GameObject.Find("boss_kvaker");
		bob = GameObject.Find ("bob");

    }

    public void createWaypoints(int points) {
        // points intervals give points + 1 waypoints. For example, 5 gives step 1.16 and positions
        // 0.8, 1.96, 3.12, 4.28, 5.44 and 6.6, matching the six-slot mask.
        var part = (range[1] - range[0]) / (points);
        waypoints.Add(range[0]);
        for (int i = 1; i < points; i++) {           
            waypoints.Add(range[0] + i * part);
        }
        // The last point is added as range[1] exactly rather than computed, so rounding cannot
        // shift it.
        waypoints.Add(range[1]);
    }

    public List<float> Waypoint {
        get {
            return waypoints;
        }
    }

	private int[] createMaskForFireballs(){
		var mask = new int[6]{1,1,1,1,1,1};
		var pointBob = checkPointBob();
		var choicePoint = 0; 
		// When Bob is not flipped, the gap is two slots ahead of him, or one behind at the right
		// end. Slot 4 gives 3 and slot 5 gives 3.
		if(bob.GetComponent<BobController>().isFlipped == false)
		{
			choicePoint = pointBob+2;

			if(choicePoint > mask.Length-1)
			{
				choicePoint = pointBob-1;
			}
			if(pointBob == mask.Length-1)
			{
				choicePoint = pointBob-2;
			}
		}
		
		else if(bob.GetComponent<BobController>().isFlipped == true)
		{
			// When Bob is flipped, the gap is two slots back, or one ahead near the left end. Slot
			// 1 gives 2 and slot 0 gives 2.
			choicePoint = pointBob-2;
			if(choicePoint < 0)
			{
				choicePoint = pointBob+1;
			}
			if(pointBob == 0)
			{
				choicePoint = pointBob+2;
			}
				
			
		}
		 mask[choicePoint] = 0;		
		
		return mask;
	
	}

    public void createFireball() {
        
		createFireballsByMask(createMaskForFireballs());
	}


    private void createFireballsByMask(int[] mask) {
		for (int i = 0; i < mask.Length; i++) {
			if (mask[i] == 0)
				continue;
			var position = new Vector3 (waypoints [i], 0.91f, -3);
			GameObject newFireball = Instantiate (fireball, position, Quaternion.identity) as GameObject;
			newFireball.transform.parent = GameObject.Find("level_container").transform;
			newFireball.SetActive(true);
			// Staggers fireballs by slot: slot 3 shows its shadow after 0.5 and falls at 4.5.
			var timeBeforeShadow = i*1f / 6f;
			var fallingFireball = newFireball.transform.FindChild("goFireball").gameObject;
			// The falling part starts high at y 7.5, keeping its spawned x.
			fallingFireball.transform.position = new Vector3(fallingFireball.transform.position.x,7.5f,-11.5f);
			fallingFireball.GetComponent<LevelFireballWithShadow>().timeBeforeShadow = timeBeforeShadow;			
			fallingFireball.GetComponent<LevelFireballWithShadow>().timeBeforeFalling = timeBeforeShadow+4;
		}
				// Arms Update to spawn the firework once no fireball objects remain.
				isFireballsCreated = true;
    }


    public void createFireworks() {
        var position = new Vector3(waypoints[randomRocket()], 0.91f, -3);
        GameObject rocket = Instantiate(fireworks, position, Quaternion.identity) as GameObject;
		rocket.transform.parent = GameObject.Find("level_container").transform;
        rocket.SetActive(true);
        var fallingRocket = rocket.transform.FindChild("Rocket").gameObject;
        fallingRocket.transform.position = new Vector3(fallingRocket.transform.position.x,7.5f,-11.5f);
        fallingRocket.GetComponent<LevelRocketForKvaker>().timeBeforeShadow = 0.1f;
		}

    int randomRocket(){
        int rocketValue = UnityEngine.Random.Range(0,6);
        // One re-roll if the pick hits Bob's or the boss's slot. A repeat hit on Bob is then
        // shifted one slot right, or two slots left from slot 5 (6 becomes 4).
        if (rocketValue == checkPointBob() || rocketValue == boss.GetComponent<LevelKvakerBoss>().GetPos) 
            {
                rocketValue = UnityEngine.Random.Range(0,6);
            }
        if (rocketValue == checkPointBob())
        {
            rocketValue += 1;
            if (rocketValue >= 6)
            {
                rocketValue-= 2;
            }
            else if (rocketValue <= 0)
            {
                rocketValue+= 2; 
            }

         }

         Debug.Log(rocketValue+" "+checkPointBob()+" "+boss.GetComponent<LevelKvakerBoss>().GetPos);
         return rocketValue;
    }

    private int checkPointBob() {
        float bobX;
        int i = 0;
		bobX = bob.gameObject.transform.position.x;

        // The slot width is the gap between the first two waypoints. Bob belongs to the first
        // waypoint within half a width of his x, and -1 means no slot matched.
        var step = Vector2.Distance (new Vector2 (waypoints [0], 0), new Vector2 (waypoints [1], 0));
        
        foreach(float point in waypoints)
        {
            var begin = point - step / 2;
            var end = point + step / 2;
            if (bobX >= begin && bobX <= end)
            {
                return i;
            }
            i++;
        }
        
        return -1;
    }

	// Update is called once per frame
	void Update () {
        
        var fireballsList = FindObjectsOfType<LevelFireballWithShadow>(); //в массив записывается список активных в данный момент файерболов

        // The flag ensures one firework per fireball wave, after every fireball has disappeared.
        if (isFireballsCreated && fireballsList.Length == 0) {
            createFireworks();
            isFireballsCreated = false;
            // Invoke calls the boss's "LaunchRocket" by name after 0.1 seconds.
            boss.GetComponent<LevelKvakerBoss>().Invoke("LaunchRocket",0.1f);
			return;
        } 
		
	}
}
