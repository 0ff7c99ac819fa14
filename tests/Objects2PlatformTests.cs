/*
 * Builds a scene holding one LevelAngle that listens for "turn", then posts that event twice. Each
 * post must add 90 degrees of local z rotation and one "angle_rotate" sound, and a later
 * "levelFailed" must remove the component.
 */
using UnityEngine;
using Xunit;
using static Objects1Scene;
using static Objects2Scene;

public class Objects2PlatformTests : GameTest
{
	[Fact]
	public void angleTurnsAQuarterPerEventAndGoesAtLevelEnd () {
		LevelAngle angle = null;
		Engine.Build (() => {
			soundObjects ();
			angle = item<LevelAngle> ("angle", null, new[] { "turn" });
		});
		// Frames run before the first post.
		frames ();
		post ("turn");
		Engine.Run (1f);
		Assert.Equal (90f, angle.transform.localEulerAngles.z, 2);
		post ("turn");
		Engine.Run (1f);
		Assert.Equal (180f, angle.transform.localEulerAngles.z, 2);
		Assert.Equal (new[] { "angle_rotate", "angle_rotate" }, sounds);
		// The component must go on "levelFailed", while the GameObject named "angle" stays and can
		// still be found.
		post ("levelFailed");
		frames ();
		Assert.Null (GameObject.Find ("angle").GetComponent<LevelAngle> ());
		Assert.Empty (Engine.Exceptions);
	}
}
