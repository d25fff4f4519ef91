// Stand-in for the Spine runtime's animation playback (Animation, AnimationState, its TrackEntry
// and AnimationStateData, Event): each track keeps its current animation and time, and Complete
// fires each time the animation's length has passed (every loop when looping, once otherwise).
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string name;
		public float duration;

		public string Name
		{
			get { return name; }
		}

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}
	}

	/// <summary>A key event of an animation; this stand-in has no keys, so none are raised.</summary>
	public class Event
	{
	}

	public class AnimationStateData
	{
		readonly Dictionary<KeyValuePair<string, string>, float> mixes = new Dictionary<KeyValuePair<string, string>, float>();

		public SkeletonData SkeletonData { get; private set; }

		public AnimationStateData(SkeletonData skeletonData)
		{
			SkeletonData = skeletonData;
		}

		/// <summary>Keeps the crossfade time between two animations (nothing is blended in this stand-in).</summary>
		public void SetMix(string fromName, string toName, float duration)
		{
			mixes[new KeyValuePair<string, string>(fromName, toName)] = duration;
		}
	}

	public class TrackEntry
	{
		public Animation Animation { get; private set; }
		public bool Loop { get; private set; }
		public float Time { get; internal set; }
		public float timeScale = 1f;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			Loop = loop;
		}
	}

	public class AnimationState
	{
		readonly AnimationStateData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		/// <summary>Arguments: this state, the track index and the number of times the animation has completed.</summary>
		public event Action<AnimationState, int, int> Complete;

		public AnimationState(AnimationStateData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while (tracks.Count <= trackIndex)
			{
				tracks.Add(null);
			}
			TrackEntry entry = new TrackEntry(data.SkeletonData.FindAnimation(animationName), loop);
			tracks[trackIndex] = entry;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < tracks.Count)
			{
				tracks[trackIndex] = null;
			}
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				float duration = entry == null ? 0f : entry.Animation.duration;
				if (duration <= 0f)
				{
					continue;
				}
				int before = (int)(entry.Time / duration);
				entry.Time += delta * entry.timeScale;
				int after = (int)(entry.Time / duration);
				if (after > before && (entry.Loop || before == 0) && Complete != null)
				{
					Complete(this, i, after);
				}
			}
		}
	}
}
