/*
 * Tests for hint objects: arrow hints shown and hidden by notifications, bubble hints that slide
 * in with localized text and slide out, a timed fading text mesh, and an object that hides its
 * graphics on one event. Each is built with `Engine.Build`, given a first frame to start, then
 * driven by posted notifications and elapsed time. Checks cover active flags, animation names,
 * alpha, position along the slide, and destruction within a time limit.
 */
using UnityEngine;
using Xunit;
using O = Objects1Scene;

public class Objects1HintTests : GameTest
{
	/// <summary>
	/// The events given are the ones the hint owns, usually show, hide and any others it reacts to.
	/// </summary>
	static LevelHint hint (string name_in, params string[] own_in) {
		var h = O.item<LevelHint> (name_in, null, own_in);
		h.gameObject.AddComponent<Animator> ();
		O.spine ("arrow", h.transform);
		O.spine ("mouse", h.transform);
		O.child ("graphics", h.transform, typeof(tk2dSprite));
		return h;
	}

	[Fact]
	public void levelHintFadesInOnItsEventAndOutOnHide () {
		LevelHint shown = null, unshown = null;
		Engine.Build (() => {
			// `toFadeInOnShow` makes the hint's sprite fade in after the show event.
			shown = hint ("hint_1", "show_hint_1", "hide_hint_1", "level_completed");
			shown.toFadeInOnShow = true;
			unshown = hint ("hint_2", "show_hint_2", "hide_hint_2");
		});
		frames ();
		var arrow = shown.transform.FindChild ("arrow").GetComponent<SkeletonAnimation> ();
		var sprite = shown.transform.FindChild ("graphics").GetComponent<tk2dSprite> ();
		// Before its event the hint keeps arrow and sprite inactive and its Animator disabled.
		Assert.False (arrow.gameObject.activeSelf);
		Assert.False (sprite.gameObject.activeSelf);
		Assert.False (shown.GetComponent<Animator> ().enabled);

		NotificationCenter.getI.postNotification ("show_hint_1");
		Assert.True (arrow.gameObject.activeSelf && sprite.gameObject.activeSelf);
		Assert.True (shown.transform.FindChild ("mouse").gameObject.activeSelf);
		Assert.True (shown.GetComponent<Animator> ().enabled);
		Assert.Equal ("appearance", arrow.AnimationName);
		Assert.Contains ("i_hint", O.sounds);
		frames (10);
		// After 10 frames the alpha is between 0.19 and 0.23, about 0.02 a frame, so full alpha
		// comes by roughly 50 frames, well within the 70 counted here.
		Assert.InRange (sprite.color.a, 0.19f, 0.23f);
		frames (60);
		Assert.Equal ("animation", arrow.AnimationName);
		Assert.Equal ("animation", shown.transform.FindChild ("mouse").GetComponent<SkeletonAnimation> ().AnimationName);
		Assert.True (sprite.color.a >= 1f);

		NotificationCenter.getI.postNotification ("hide_hint_1");
		// Hiding plays `Fade` and keeps the object for at least 40 frames; it is destroyed within
		// a further 0.5 s.
		Assert.Equal ("Fade", arrow.AnimationName);
		frames (40);
		Assert.NotNull (shown.gameObject);
		runUntil (() => shown == null, 0.5f);

		// A hint never shown goes at once.
		NotificationCenter.getI.postNotification ("hide_hint_2");
		frames ();
		Assert.True (unshown == null);
		Assert.Empty (Engine.Exceptions);
	}

	// A bubble at (1, 2) that comes from 0.5 above in 1 s and goes 1 up in 0.5 s.
	static LevelBubbleHint bubbleHint () {
		LevelBubbleHint bubble = null;
		Engine.Build (() => {
			bubble = O.item<LevelBubbleHint> ("bubble", null, new[] { "show_bubble", "hide_bubble", "hide_bubble_again" });
			bubble.transform.position = new Vector3 (1f, 2f, 0f);
			// The key `CLOUD` must give the text "Cloud", which is set before the bubble is shown,
			// with the text object still inactive.
			bubble.localizationKey = "CLOUD";
			bubble.offsetY = 50f;
			bubble.showTime = 1f;
			bubble.hideOffsetY = 100f;
			bubble.hideTime = 0.5f;
			O.child ("graphics", bubble.transform, typeof(tk2dSprite));
			O.child ("hint_text", bubble.transform, typeof(tk2dTextMesh));
		});
		frames ();
		return bubble;
	}

	[Fact]
	public void levelBubbleHintSlidesInItsLocalizedTextAndOutAgain () {
		var bubble = bubbleHint ();
		var text = bubble.transform.FindChild ("hint_text").GetComponent<tk2dTextMesh> ();
		var sprite = bubble.transform.FindChild ("graphics").GetComponent<tk2dSprite> ();
		Assert.Equal ("Cloud", text.text);
		Assert.False (text.gameObject.activeSelf);
		// Before showing, the bubble waits 0.5 above its place, at y 2.5.
		Assert.True (bubble.transform.position == new Vector3 (1f, 2.5f, 0f));

		NotificationCenter.getI.postNotification ("show_bubble");
		Engine.Run (0.5f);
		// Halfway through the 1 s show it is between 2.2 and 2.3 on the way down, with text alpha
		// near 0.5.
		Assert.InRange (bubble.transform.position.y, 2.2f, 2.3f);
		Assert.InRange (text.color.a, 0.45f, 0.55f);
		Engine.Run (0.6f);
		Assert.True (bubble.transform.position == new Vector3 (1f, 2f, 0f));
		Assert.True (sprite.color.a >= 1f && text.color.a >= 1f);

		// A third owned event hides the bubble as well; after 0.25 s, half of `hideTime`, it has
		// risen about halfway, to near 2.5, and it is gone within 0.4 s more.
		NotificationCenter.getI.postNotification ("hide_bubble_again");
		Engine.Run (0.25f);
		Assert.InRange (bubble.transform.position.y, 2.45f, 2.55f);
		runUntil (() => bubble == null, 0.4f);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void aConfiguredBubbleHintForcedIntoViewSlidesToItsPlaceOnce () {
		var bubble = bubbleHint ();
		// `forcedAnimate` runs the slide without the show event and ends at (1, 2).
		bubble.forcedAnimate ();
		Engine.Run (1.1f);
		Assert.True (bubble.transform.position == new Vector3 (1f, 2f, 0f));
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void fadeOutTextMeshStaysThenFadesAndGoes () {
		tk2dTextMesh text = null;
		Engine.Build (() => {
			text = Scenes.add<tk2dTextMesh> ("hint_text", null, typeof(FadeOutTextMesh));
			// With `ShowTime` 1 the alpha stays at 1 through 0.95 s, is between 0.4 and 0.7 at
			// 1.25 s, and the object is destroyed within 0.4 s more.
			text.GetComponent<FadeOutTextMesh> ().ShowTime = 1f;
		});
		Engine.Run (0.95f);
		Assert.Equal (1f, text.color.a);
		Engine.Run (0.3f);
		Assert.InRange (text.color.a, 0.4f, 0.7f);
		runUntil (() => text == null, 0.4f);
	}

	[Fact]
	public void levelHideToAlphaSpineAnimHidesItsGraphicsOnTheEvent () {
		LevelHideToAlphaSpineAnim tree = null;
		Engine.Build (() => {
			tree = Scenes.add<LevelHideToAlphaSpineAnim> ("tree");
			tree.EventName = "hide_tree";
			O.spine ("graphics", tree.transform, "statics");
		});
		frames ();
		var graphics = tree.transform.FindChild ("graphics").gameObject;
		// Only the configured `EventName` hides the graphics; any other notification leaves them
		// active.
		NotificationCenter.getI.postNotification ("other");
		Assert.True (graphics.activeSelf);
		NotificationCenter.getI.postNotification ("hide_tree");
		Assert.False (graphics.activeSelf);
		Assert.Empty (Engine.Exceptions);
	}
}
