// Stand-in for the (old, global-namespace) Spine-Unity SkeletonAnimation: a SkeletonRenderer whose
// AnimationState plays AnimationName on track 0 and is advanced by Time.deltaTime * timeScale each
// Update, so its Complete event fires as the animation's time passes.
using Spine;
using UnityEngine;

[StandIn]
public class SkeletonAnimation : SkeletonRenderer
{
	public bool loop;
	public float timeScale = 1f;

	[System.NonSerialized]
	public Spine.AnimationState state;

	string animationName;

	/// <summary>The animation on track 0; setting another name starts it, an empty name clears the track.</summary>
	public string AnimationName
	{
		get
		{
			if (state == null)
			{
				return animationName;
			}
			TrackEntry entry = state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set
		{
			if (value == AnimationName)
			{
				return;
			}
			animationName = value;
			if (state == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(value))
			{
				state.ClearTrack(0);
			}
			else
			{
				state.SetAnimation(0, value, loop);
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
		state = new Spine.AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : new AnimationStateData(skeleton.Data));
		if (!string.IsNullOrEmpty(animationName))
		{
			state.SetAnimation(0, animationName, loop);
		}
	}

	public virtual void Update()
	{
		if (state != null)
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
