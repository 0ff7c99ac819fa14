/*
 * Runs the bowl that the clothes fall into. Each of three named triggers fires once. It briefly
 * freezes the bowl, plays the falling-pants sound and the matching clothing object's "drops"
 * animation, then releases the bowl after half a second. A fourth trigger stops the object named
 * "Vacuum" for good when it enters.
 */
using UnityEngine;

public class LevelWearsBowl : LevelObject
{
    LevelTrigger wear1_trigg;
    LevelTrigger wear2_trigg;
    LevelTrigger wear3_trigg;
	LevelTrigger vacuumoff_trigg;

    public override void configurate()
    {
        base.configurate();
        wear1_trigg = GameObject.Find("wear1_trigg").GetComponent<LevelTrigger>();
        wear2_trigg = GameObject.Find("wear2_trigg").GetComponent<LevelTrigger>();
        wear3_trigg = GameObject.Find("wear3_trigg").GetComponent<LevelTrigger>();
		vacuumoff_trigg = GameObject.Find("OffVacuum_Trigger").GetComponent<LevelTrigger>();

        wear1_trigg.onColliderEnter_evnt += onWear1TriggerEnter;
        wear2_trigg.onColliderEnter_evnt += onWear2TriggerEnter;
        wear3_trigg.onColliderEnter_evnt += onWear3TriggerEnter;
        vacuumoff_trigg.onColliderEnter_evnt += OffVacuumTriggerEnter;
    }

    void onWear1TriggerEnter(Collider2D collider_in)
    {
        // Each handler unsubscribes first, so its trigger works only once.
        wear1_trigg.onColliderEnter_evnt -= onWear1TriggerEnter;
        rigidbody2D.isKinematic = true;
		PlaySound("pants_fall");//говорим звуку, что штаны слетают

        playanim("wear1");


        // Re-enables physics on the bowl after 0.5 seconds through the method name.
        Invoke("NextStepToGo", 0.5f);

    }
    void onWear2TriggerEnter(Collider2D collider_in)
    {
        wear2_trigg.onColliderEnter_evnt -= onWear2TriggerEnter;
        rigidbody2D.isKinematic = true;
		PlaySound("pants_fall");//говорим звуку, что штаны слетают

        playanim("wear2");

        Invoke("NextStepToGo", 0.5f);

    }
    void onWear3TriggerEnter(Collider2D collider_in)
    {
        wear3_trigg.onColliderEnter_evnt -= onWear3TriggerEnter;
        rigidbody2D.isKinematic = true;
		PlaySound("pants_fall");//говорим звуку, что штаны слетают

        playanim("wear3");

        Invoke("NextStepToGo", 0.5f);
    }
	
	void OffVacuumTriggerEnter(Collider2D collider_in)
    {
		// Ignores every collider except those under the object named "Vacuum".
		if(collider_in.transform.parent.parent.gameObject.name == "Vacuum")
		{
        vacuumoff_trigg.onColliderEnter_evnt -= OffVacuumTriggerEnter;
		GameObject.Find("Vacuum").rigidbody2D.isKinematic = true;
		// Disabling the vacuum's colliders stops it interacting with anything afterward.
		GameObject.Find("Vacuum").transform.FindChild("colliders").gameObject.SetActive(false);
		}
    }

    void NextStepToGo()
    {
        rigidbody2D.isKinematic = false;
    }

    void playanim(string name)
    {
        // The clothing object is looked up by the same name as the trigger step, e.g. "wear1", and
        // its clip plays once from the start.
        GameObject.Find(name).transform.FindChild("graphics").GetComponent<SkeletonAnimation>().AnimationName = "drops";
        GameObject.Find(name).transform.FindChild("graphics").GetComponent<SkeletonAnimation>().loop = false;
        GameObject.Find(name).transform.FindChild("graphics").GetComponent<SkeletonAnimation>().Reset();
    }



}
