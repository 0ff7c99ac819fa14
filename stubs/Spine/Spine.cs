// Stand-in for the Spine runtime (not served by any registry): animation data, timing and callbacks only, no drawing.
using System;
using System.Collections.Generic;

namespace Spine.Unity
{
	// The game only imports this namespace.
	internal static class Placeholder { }
}

namespace Spine
{
	public class EventData
	{
		public string name;
		public EventData(string name) { this.name = name; }
		public string Name { get { return name; } }
		/// <summary>
		/// With no setter, String is always null here, unlike Spine's EventData, where it can be
		/// set.
		/// </summary>
		public string String { get; }
	}

	public class Event
	{
		public Event(float time, EventData data) { Time = time; Data = data; }
		public float Time { get; private set; }
		public EventData Data { get; private set; }
		public override string ToString() { return Data.name; }
	}

	public class Animation
	{
		public string name;
		public float duration;
		public List<Event> events = new List<Event>();
		public Animation(string name, float duration) { this.name = name; this.duration = duration; }

		public void AddEvent(float time, string eventName) { events.Add(new Event(time, new EventData(eventName))); }

		// Index of the first key (keys are step floats apart, time first) whose time is past target.
		public static int binarySearch(float[] values, float target, int step)
		{
			int lo = 0, hi = values.Length / step - 1;
			while (lo < hi) {
				int mid = (lo + hi) / 2;
				if (values[mid * step] > target) hi = mid; else lo = mid + 1;
			}
			return lo * step;
		}
	}

	public class Skin
	{
		public string name;
		public Skin(string name) { this.name = name; }
		public string Name { get { return name; } }
	}

	public class SlotData
	{
		public string AttachmentName { get; set; }
	}

	public class SkeletonData
	{
		public List<Skin> skins = new List<Skin> { new Skin("default") };
		// Empty = placeholder data: every name is an animation of one second without events.
		public List<Animation> animations = new List<Animation>();
		readonly Dictionary<string, SlotData> slots = new Dictionary<string, SlotData>();

		public Animation FindAnimation(string name)
		{
			if (animations.Count == 0) return new Animation(name, 1f);
			return animations.Find(a => a.name == name);
		}

		public SlotData FindSlot(string name)
		{
			SlotData s;
			// An unknown slot name gets a new empty SlotData that is kept and returned, unlike
			// Spine, which returns null for a slot it does not have.
			if (!slots.TryGetValue(name, out s)) slots[name] = s = new SlotData();
			return s;
		}

		public Skin FindSkin(string name) { return skins.Find(s => s.name == name); }
	}

	public class BoneData
	{
		public float rotation, scaleX = 1, scaleY = 1;
	}

	public class Bone
	{
		public BoneData data;
		public float rotation, scaleX = 1, scaleY = 1;
	}

	public class Skeleton
	{
		public SkeletonData data;
		public List<Bone> bones = new List<Bone>();
		public bool flipX;
		/// <summary>
		/// bones stays empty here, unlike Spine, whose Skeleton constructor builds one Bone per
		/// BoneData of the data.
		/// </summary>
		public Skeleton(SkeletonData data) { this.data = data; }
		public SkeletonData Data { get { return data; } }
		public bool FlipX { get { return flipX; } set { flipX = value; } }
		public Skin Skin { get; set; }
	}

	public abstract class CurveTimeline
	{
		public CurveTimeline(int frameCount) { }
		public abstract void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
		// Curves are not kept: every key interpolates linearly.
		public float GetCurvePercent(int frameIndex, float percent) { return percent; }
	}

	public abstract class TranslateTimeline : CurveTimeline
	{
		public int boneIndex;
		public float[] frames;
		public TranslateTimeline(int frameCount) : base(frameCount) { frames = new float[frameCount * 3]; }
	}

	public class AnimationStateData
	{
		public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
		public SkeletonData SkeletonData { get; private set; }
	}

	public class TrackEntry
	{
		internal float lastTime = -1;
		internal bool ended;
		public Animation Animation { get; internal set; }
		public bool Loop { get; internal set; }
		public float Time { get; internal set; }
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public event Action<AnimationState, int> End;
		public event CompleteDelegate Complete;
		public event EventDelegate Event;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		public AnimationState(AnimationStateData data) { Data = data; TimeScale = 1; }
		public AnimationStateData Data { get; private set; }
		public float TimeScale { get; set; }

		public TrackEntry GetCurrent(int track) { return track < tracks.Count ? tracks[track] : null; }

		public TrackEntry SetAnimation(int track, string name, bool loop)
		{
			Animation a = Data.SkeletonData.FindAnimation(name);
			if (a == null) throw new ArgumentException("Animation not found: " + name);
			while (tracks.Count <= track) tracks.Add(null);
			EndEntry(track, tracks[track]);
			TrackEntry e = new TrackEntry { Animation = a, Loop = loop };
			tracks[track] = e;
			return e;
		}

		public void ClearTrack(int track)
		{
			TrackEntry e = GetCurrent(track);
			if (e == null) return;
			EndEntry(track, e);
			if (tracks[track] == e) tracks[track] = null;
		}

		void EndEntry(int track, TrackEntry e)
		{
			if (e == null || e.ended) return;
			e.ended = true;
			if (End != null) End(this, track);
		}

		// A non-looping entry reaches its end: Complete that frame, End (and track cleared) the next.
		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry e = tracks[i];
				if (e == null) continue;
				float end = e.Animation.duration, last = e.lastTime;
				if (!e.Loop && last >= end) { ClearTrack(i); continue; }
				float t = e.Time += delta;
				List<Event> fired = new List<Event>();
				if (e.Loop && end > 0) {
					float l = last % end, n = t % end;
					if (l > n) { Collect(e, l, end, fired); l = -1; }
					Collect(e, l, n, fired);
				} else Collect(e, last, Math.Min(t, end), fired);
				foreach (Event ev in fired) if (Event != null) Event(this, i, ev);
				bool done = e.Loop ? end > 0 && last % end > t % end : last < end && t >= end;
				if (done && Complete != null) Complete(this, i, end > 0 ? (int)(t / end) : 1);
				e.lastTime = t;
			}
		}

		static void Collect(TrackEntry e, float from, float to, List<Event> fired)
		{
			foreach (Event ev in e.Animation.events) if (ev.Time > from && ev.Time <= to) fired.Add(ev);
		}
	}
}
