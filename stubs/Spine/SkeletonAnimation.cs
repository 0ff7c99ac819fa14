// Stand-in for the Spine Unity components (not served by any registry): skeleton and animation state, no drawing.
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
	SkeletonData data;
	public SkeletonData GetSkeletonData(bool quiet) { return data ?? (data = new SkeletonData()); }
	public AnimationStateData GetAnimationStateData() { return new AnimationStateData(GetSkeletonData(false)); }
}

// Drawn through a MeshRenderer, which AddComponent brings along.
[RequireComponent(typeof(MeshRenderer))]
public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public Skeleton skeleton;

	public SkeletonRenderer() { Reset(); }

	public virtual void Awake() { Reset(); }

	// New skeleton (not flipped) on the asset's data, with initialSkinName (else "default") as skin.
	public virtual void Reset()
	{
		if (skeletonDataAsset == null) skeletonDataAsset = new SkeletonDataAsset();
		SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
		skeleton = new Skeleton(data);
		string skin = string.IsNullOrEmpty(initialSkinName) ? "default" : initialSkinName;
		skeleton.Skin = data.FindSkin(skin);
		if (skeleton.Skin == null) data.skins.Add(skeleton.Skin = new Skin(skin));
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	public bool loop;
	public float timeScale = 1;
	public Spine.AnimationState state;
	public string _animationName;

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

	// Also replaces state, dropping every handler, and restarts _animationName.
	public override void Reset()
	{
		base.Reset();
		state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
		if (string.IsNullOrEmpty(_animationName)) return;
		state.SetAnimation(0, _animationName, loop);
		Advance(0);
	}

	public virtual void Update() { Advance(Time.deltaTime); }

	void Advance(float deltaTime)
	{
		if (state != null) state.Update(deltaTime * timeScale);
	}
}
