using UnityEngine;

/// <summary>
/// Portal base: takes bob in at this end and lets him out at the connected portal. The portal named
/// "first" links the pair with its sibling "second"; subclasses hook in through specialSetup and
/// showBob.
/// </summary>
public class LevelPortal : LevelObject
{
	[HideInInspector]
	public LevelPortal connectedPortal;
	protected BobController bob = null;

	public override void configurate ()
	{
		base.configurate ();

		if (name == "first") {
			connectedPortal = transform.parent.FindChild ("second").GetComponent<LevelPortal> ();
			connectedPortal.connectedPortal = this;
		}

		specialSetup ();
	}

	protected virtual void specialSetup ()
	{
	}

	protected void hideBob ()
	{
		PlaySound ("Portal_Into");
		connectedPortal.showBob (bob);
	}

	protected virtual void showBob (BobController bob_in = null, LevelBobShadow shadowBob = null)
	{
		bob = bob_in;
		PlaySound ("Portal_From");
		bob.transform.position = new Vector3 (transform.position.x, transform.position.y, bob.transform.position.z);
	}
}
