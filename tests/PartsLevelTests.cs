/*
 * Runs three level pieces inside a LevelScene level built by play: a pair of portal doors, a
 * skeleton pair released by a trigger, and a gun fired by a posted notification. Each test moves
 * Bob with moveBob and watches him or the pieces over game time.
 */
using UnityEngine;
using Xunit;
using static LevelScene;

public class PartsLevelTests : GameTest
{
	[Fact]
	public void doorPortalLetsBobOutOfItsPairedDoor () {
		LevelEnterExit first = null, second = null;
		play (1, 1, c => {
			var doors = Scenes.add ("doors", c).transform;
			// The first door stands at -3 unflipped, and its pair stands at 5 flipped.
			first = PartsScene.portalDoor (doors, "first", -3f, false);
			second = PartsScene.portalDoor (doors, "second", 5f, true);
		});
		moveBob (-2.4f);
		runUntil (() => !bob.gameObject.activeSelf, 1f);
		Assert.Equal ("opens_for_bob", first.graphix.AnimationName);
		// Bob vanishes into the first door and comes out of the second at (5.3, -0.1), facing the
		// flipped way.
		runUntil (() => bob.gameObject.activeSelf && bob.transform.position.x > 0f, 2f);
		Assert.Equal ("opens_for_bob", second.graphix.AnimationName);
		Assert.Equal (new Vector3 (5.3f, -0.1f, 0f), bob.transform.position);
		Assert.True (bob.isFlipped);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fightingSkeletonsWalkApartWhenBobEntersTheirTrigger () {
		LevelSkeleton one = null, two = null;
		play (1, 1, c => {
			// Bob's trigger is at -3. Skeleton1 stays hidden while Skeleton2 plays the fight
			// animation.
			PartsScene.trigger (c, "skeletons_trigger", -3f);
			PartsScene.trigger (c, "achievement_trigger", 8f);
			one = PartsScene.skeleton (c, "Skeleton1", -5f, true);
			two = PartsScene.skeleton (c, "Skeleton2", -4f, false);
			Scenes.add<Level2FightingSkeletons> ("fighting_skeletons", c, typeof(LevelItem));
		});
		Assert.False (one.gameObject.activeSelf);
		Assert.Equal ("2FightingSkeletons", two.transform.Find ("graphics").GetComponent<SkeletonAnimation> ().AnimationName);
		moveBob (-3f);
		Assert.True (one.gameObject.activeSelf);
		// Over 1 s each skeleton walks one unit apart: one from -5 to about -4, and two from -4 to
		// about -5, mirrored.
		Engine.Run (1f);
		Assert.InRange (one.transform.position.x, -4.1f, -3.9f);
		Assert.InRange (two.transform.position.x, -5.1f, -4.9f);
		Assert.Equal (-1f, two.transform.localScale.x);
		Assert.Equal ("go", two.transform.Find ("graphics").GetComponent<SkeletonAnimation> ().AnimationName);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void rotatedGunFireballFliesToItsPointAndBurnsBob () {
		// Gun at (4, 0.4) aimed at (-1.5, 0.4). The posted event fires one ball moving left at 15.
		play (1, 1, c => PartsScene.gun (c, 4f, 0.4f, -1.5f, 0.4f, "gun_fire"));
		NotificationCenter.getI.postNotification ("gun_fire");
		var ball = Object.FindObjectOfType<LevelGunFireBall> ();
		Assert.Equal (new Vector2 (-15f, 0f), ball.rigidbody2D.velocity);
		runUntil (() => bob.isFailed, 1f);
		// Bob fails while the ball is between -1.5 and -0.7. The ball burns away and is destroyed
		// within 2 s.
		Assert.InRange (ball.transform.position.x, -1.5f, -0.7f);
		Assert.Equal ("burns", bob.bob.AnimationName);
		Assert.Equal ("burn_away", ball.transform.Find ("graphics").GetComponent<SkeletonAnimation> ().AnimationName);
		runUntil (() => ball == null, 2f);
		Assert.Empty (Engine.Exceptions);
	}
}
