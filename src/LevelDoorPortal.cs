/*
 * A portal that works through a LevelEnterExit door on the same object: when the door reports Bob
 * went in, hideBob runs, and showBob hands Bob to the door to walk out.
 */
using UnityEngine;
using Spine;

public class LevelDoorPortal : LevelPortal
{
    private LevelEnterExit door;

	public LevelDoorPortal()
    {

    }

    public override void configurate()
    {
        base.configurate();
    }

    protected override void specialSetup()
    {
        // The door must sit on this same GameObject.
        door = GetComponent<LevelEnterExit>();

        door.onDoorIn_evnt += onDoorIn;
    }

    private void onDoorIn(BobController bob_in)
    {
        bob = bob_in;
        hideBob();
    }

    protected override void showBob(BobController bob_in = null, LevelBobShadow shadowBob = null)
    {
        bob = bob_in;
        door.bobMustGoesOutFromPortal(bob);
    }
}
