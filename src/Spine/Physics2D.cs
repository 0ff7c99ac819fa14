/*
 * Adds addForce extension methods that let a Rigidbody2D take 3D ForceMode values by scaling the
 * force before a plain AddForce call. It also defines two Spine animation timelines:
 * RotateTimeline stores time/angle pairs and ScaleTimeline stores time/x/y triples. Each Apply
 * finds the keys around the current time with Animation.binarySearch and eases between them with
 * GetCurvePercent. It then blends the result into the bone by alpha, measured from the bone's
 * setup pose.
 */
using UnityEngine;
using Spine;

namespace UnityEngineExtensions { }

public static class Physics2DExtensions
	{
		public static void addForce(this Rigidbody2D rigidbody2D, Vector2 force,
		                            ForceMode mode = ForceMode.Force)
		{
			// Impulse divides by fixedDeltaTime so that force applied for one fixed step gives the
			// requested momentum change; with a 0.02 step a force of 1 becomes 50. Acceleration
			// multiplies by mass, and VelocityChange does both.
			switch (mode) {
			case ForceMode.Force:
				rigidbody2D.AddForce (force);
				break;
			
			case ForceMode.Impulse:
                rigidbody2D.AddForce(force / Time.fixedDeltaTime);
				break;
			
			case ForceMode.Acceleration:
				rigidbody2D.AddForce (force*rigidbody2D.mass);
				break;
			case ForceMode.VelocityChange:
                rigidbody2D.AddForce(force * rigidbody2D.mass / Time.fixedDeltaTime);
                break;


			}
		}

public static void addForce(this Rigidbody2D rigidbody2D_in, float x,float y,
		                            ForceMode mode = ForceMode.Force)
		{
		// Packs the two components into a Vector2 and passes them on to the Vector2 overload.
		addForce(rigidbody2D_in,new Vector2(x,y), mode);
		}
}

namespace Spine
{
	public class RotateTimeline : CurveTimeline
	{
		/// <summary>
		/// PREV_FRAME_TIME is the offset from a frame's time slot back to the previous frame's time
		/// slot; FRAME_VALUE is the offset forward to the frame's angle.
		/// </summary>
		protected const int PREV_FRAME_TIME = -2;
		protected const int FRAME_VALUE = 1;
		
		internal int boneIndex;
		
		internal float[]
			frames; // time, value, time, value, ...

		public RotateTimeline(int frameCount)
			: base(frameCount)
		{
			// Two floats per frame, so 3 frames need 6 slots.
			frames = new float[(frameCount << 1)];
		}

		public int BoneIndex
		{
			get
			{
				return boneIndex;
			}
			set
			{
				boneIndex = value;
			}
		}

		public float[] Frames
		{
			get
			{
				return frames;
			}
			set
			{
				frames = value;
			}
		}

		public void SetFrame(int frameIndex, float time, float angle)
		{
			// Frame n occupies slots 2n (time) and 2n+1 (angle).
			frameIndex *= 2;
			frames[frameIndex] = time;
			frames[frameIndex + 1] = angle;
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, System.Collections.Generic.List<Event> firedEvents, float alpha)
		{
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones[boneIndex];

			// Past the last key, the bone turns toward its setup rotation plus the last angle. The
			// difference is wrapped into -180..180 so it turns the shorter way, e.g. 350 becomes
			// -10.
			if (time >= frames[frames.Length - 2])
			{
				// Time is after last frame.
				float amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
				while (amount > 180) amount -= 360;
				while (amount < -180) amount += 360;
				bone.rotation += amount * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 2);
			float prevRotation = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			// Gives progress from the previous key toward this one: keys at 1.0 and 2.0 with time
			// 1.25 give 1 - (-0.75 / -1) = 0.25. The value is clamped to 0..1 before the curve for
			// segment frameIndex/2 - 1 reshapes it.
			float percent = 1 - (time - frameTime) / (frames[frameIndex + PREV_FRAME_TIME] - frameTime);
			percent = GetCurvePercent((frameIndex >> 1) - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			// The key-to-key change is wrapped first so interpolation takes the short way. The
			// target is then turned into a delta from the bone's current rotation and wrapped
			// again before alpha scales it.
			float amount2 = frames[frameIndex + FRAME_VALUE] - prevRotation;
			while (amount2 > 180) amount2 -= 360;
			while (amount2 < -180) amount2 += 360;
			amount2 = bone.data.rotation + (prevRotation + amount2 * percent) - bone.rotation;
			while (amount2 > 180) amount2 -= 360;
			while (amount2 < -180) amount2 += 360;
			bone.rotation += amount2 * alpha;
		}
	}
	
	public class ScaleTimeline : TranslateTimeline
	{
		public ScaleTimeline(int frameCount)
			: base(frameCount)
		{
		}

		override public void Apply(Skeleton skeleton, float lastTime, float time, System.Collections.Generic.List<Event> firedEvents, float alpha)
		{
			float[] frames = this.frames;
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones[boneIndex];
			// Frames are time, x, y triples, so the last time sits three slots from the end. Scale
			// keys multiply the setup scale rather than replace it.
			if (time >= frames[frames.Length - 3])
			{
				// Time is after last frame.
				bone.scaleX += (bone.data.scaleX * frames[frames.Length - 2] - bone.scaleX) * alpha;
				bone.scaleY += (bone.data.scaleY * frames[frames.Length - 1] - bone.scaleY) * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frameIndex = Animation.binarySearch(frames, time, 3);
			float prevX = frames[frameIndex - 2];
			float prevY = frames[frameIndex - 1];
			float frameTime = frames[frameIndex];
			// The same 0..1 progress as RotateTimeline, with a stride of 3, so the previous key's
			// time is three slots back.
			float percent = 1 - (time - frameTime) / (frames[frameIndex - 3] - frameTime);
			percent = GetCurvePercent(frameIndex / 3 - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			// Each axis moves alpha of the way from its current scale to the setup scale times the
			// interpolated key; an alpha of 1 sets it outright.
			bone.scaleX += (bone.data.scaleX * (prevX + (frames[frameIndex + 1] - prevX) * percent) - bone.scaleX) * alpha;
			bone.scaleY += (bone.data.scaleY * (prevY + (frames[frameIndex + 2] - prevY) * percent) - bone.scaleY) * alpha;
		}
	}
}
