// Stand-in for the Spine Unity components (not served by any registry): skeleton and animation state, no drawing.
using Spine;
using UnityEngine;

public class SkeletonDataAsset : Object
{
	SkeletonData data;
	public SkeletonData GetSkeletonData(bool quiet) { return data ?? (data = new SkeletonData()); }
}

// Drawn through a MeshRenderer, which AddComponent brings along.
[RequireComponent(typeof(MeshRenderer))]
public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public Skeleton skeleton;
	public bool loop;
	public float timeScale = 1;
	public Spine.AnimationState state;
	public string _animationName;

	public SkeletonAnimation() { Reset(); }

	public void Awake() { Reset(); }

	// Name of the animation on track 0; null once a non-looping one has ended.
	public string AnimationName {
		get {
			TrackEntry e = state.GetCurrent(0);
			return e == null ? null : e.Animation.name;
		}
		set {
			if (_animationName == value) return;
			_animationName = value;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	// New skeleton (not flipped) on the asset's data, with initialSkinName (else "default") as skin; also replaces
	// state, dropping every handler, and restarts _animationName.
	public void Reset()
	{
		if (skeletonDataAsset == null) skeletonDataAsset = new SkeletonDataAsset();
		SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
		skeleton = new Skeleton(data);
		string skin = string.IsNullOrEmpty(initialSkinName) ? "default" : initialSkinName;
		skeleton.Skin = data.FindSkin(skin);
		if (skeleton.Skin == null) data.skins.Add(skeleton.Skin = new Skin(skin));
		state = new Spine.AnimationState(new AnimationStateData(data));
		if (string.IsNullOrEmpty(_animationName)) return;
		state.SetAnimation(0, _animationName, loop);
		Advance(0);
	}

	public void Update() { Advance(Time.deltaTime); }

	void Advance(float deltaTime)
	{
		if (state != null) state.Update(deltaTime * timeScale);
	}
}
