/*
 * An empty behaviour: Start and Update do nothing and it keeps no state.
 */
using UnityEngine;

public class LevelFakeExitPointer : MonoBehaviour
{
    public LevelFakeExitPointer ()
    {
	
    }

    void Start ()
    {
	
    }

    // update
    void Update ()
    {
	    
    }
}
