/*
 * Checks when RestartLayer raises its showed and hidden events in both its forms: a loading layer
 * driven by spine animations, and a restart layer driven by a sprite fade. addLayer notes the
 * layer's activeSelf at each event, so the tests prove the layer is still active when "showed"
 * fires and already inactive when "hidden" fires.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PartsLayerTests : GameTest
{
	// Adds a layer shown on start and records what its listener hears, with the layer's state at that moment.
	static RestartLayer addLayer (bool isLoading_in, List<string> heard_in) {
		var layer = RestartLayer.add (isLoading_in, true);
		layer.onShowed_evnt += l => heard_in.Add ("showed " + l.gameObject.activeSelf);
		layer.onHiden_evnt += l => heard_in.Add ("hidden " + l.gameObject.activeSelf);
		return layer;
	}

	[Fact]
	public void loadingLayerTellsWhenAppearanceAndDisappearanceArePlayed () {
		var heard = new List<string> ();
		var anim = addLayer (true, heard).GetComponent<SkeletonAnimation> ();
		frames ();
		Assert.Equal ("appearance", anim.AnimationName);
		// "appearance" ends between 0.7 s and 0.9 s. Only then is "showed" raised.
		Engine.Run (0.7f);
		Assert.Empty (heard);
		runUntil (() => heard.Count == 1, 0.2f);
		Assert.Equal ("showed True", heard [0]);

		anim.GetComponent<RestartLayer> ().hide ();
		Assert.Equal ("disappearance", anim.AnimationName);
		runUntil (() => heard.Count == 2, 0.9f);
		Assert.Equal ("hidden False", heard [1]);
		Assert.Empty (Engine.Exceptions);
	}

	[Fact]
	public void restartLayerTellsWhenItsFadeIsDone () {
		var heard = new List<string> ();
		var sprite = addLayer (false, heard).GetComponent<tk2dSprite> ();
		// Ten frames in, the sprite is only partly faded in (alpha 0.3 to 0.7). "showed" comes at
		// full alpha within another 0.3 s.
		frames (10);
		Assert.Empty (heard);
		Assert.InRange (sprite.color.a, 0.3f, 0.7f);
		runUntil (() => heard.Count == 1, 0.3f);
		Assert.Equal ("showed True", heard [0]);
		Assert.True (sprite.color.a >= 1f);

		// hide fades alpha down to 0, then raises "hidden" with the layer already off.
		sprite.GetComponent<RestartLayer> ().hide ();
		runUntil (() => heard.Count == 2, 0.5f);
		Assert.Equal ("hidden False", heard [1]);
		Assert.True (sprite.color.a <= 0f);
		Assert.Empty (Engine.Exceptions);
	}
}
