// Stand-in for NGUI's UITweener and TweenPosition: the tween runs on the engine's frames while
// enabled (after its delay), reaches its end value, turns itself off and runs onFinished.
// No rendering.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public abstract class UITweener : MonoBehaviour
{
	public static UITweener current;

	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mDirection = 1f;
	float mWaited;

	public float tweenFactor { get { return mFactor; } }

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		mWaited += Time.deltaTime;
		if (mWaited <= delay) return;
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool done = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (!done) return;
		enabled = false;
		UITweener prev = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = prev;
	}

	/// <summary>Runs towards the end (forward) or back to the start, from where it is now.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mWaited = 0f;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction and waits its delay again.</summary>
	public void ResetToBeginning()
	{
		mFactor = mDirection > 0f ? 0f : 1f;
		mWaited = 0f;
		OnUpdate(mFactor);
	}
}

[StandIn]
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	/// <summary>
	/// A blank placeholder has no from/to: it takes the current position for both (as a tween
	/// added in the editor does), so running it leaves the object where it is.
	/// </summary>
	void Awake()
	{
		if (from == to) from = to = transform.localPosition;
	}

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}
}
