// Stand-in for DOTween (DG.Tweening): tweens step on the engine's frames through a hidden runner
// object, interpolate from the start value to the end value and fire OnComplete when done.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear
	}

	public class Tween
	{
		internal object target;
		internal float duration;
		internal float elapsed;
		internal Ease ease;
		internal Action<float> apply;
		internal Action onComplete;
		internal bool done;

		/// <summary>Advances the tween; returns true once it has ended (or its target is gone).</summary>
		internal bool Step(float delta)
		{
			UnityEngine.Object owner = target as UnityEngine.Object;
			if (done || (target != null && owner == null))
			{
				return true;
			}
			elapsed += delta;
			if (elapsed < duration)
			{
				apply(elapsed / duration);
				return false;
			}
			Complete();
			return true;
		}

		internal void Complete()
		{
			done = true;
			apply(1f);
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}

	public class Tweener : Tween
	{
		public Tweener SetEase(Ease ease)
		{
			this.ease = ease;
			return this;
		}

		public Tweener OnComplete(Action action)
		{
			onComplete = action;
			return this;
		}
	}

	/// <summary>Hidden object that keeps the running tweens and steps them once a frame.</summary>
	internal class DOTweenRunner : MonoBehaviour
	{
		static DOTweenRunner instance;
		internal readonly List<Tween> tweens = new List<Tween>();

		internal static DOTweenRunner Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("[DOTween]");
					UnityEngine.Object.DontDestroyOnLoad(go);
					instance = go.AddComponent<DOTweenRunner>();
				}
				return instance;
			}
		}

		void Update()
		{
			Tween[] running = tweens.ToArray();
			for (int i = 0; i < running.Length; i++)
			{
				if (running[i].Step(Time.deltaTime))
				{
					tweens.Remove(running[i]);
				}
			}
		}
	}

	public static class DOTween
	{
		/// <summary>Stops every tween on the target; with complete, each jumps to its end and fires OnComplete.</summary>
		public static int Kill(object target, bool complete = false)
		{
			List<Tween> tweens = DOTweenRunner.Instance.tweens;
			List<Tween> killed = tweens.FindAll(t => t.target == target && !t.done);
			tweens.RemoveAll(t => killed.Contains(t));
			foreach (Tween t in killed)
			{
				if (complete)
				{
					t.Complete();
				}
				t.done = true;
			}
			return killed.Count;
		}

		internal static Tweener Start(object target, float duration, Action<float> apply)
		{
			Tweener t = new Tweener();
			t.target = target;
			t.duration = duration;
			t.apply = apply;
			DOTweenRunner.Instance.tweens.Add(t);
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = target.position;
			return DOTween.Start(target, duration, f =>
			{
				Vector3 p = Vector3.Lerp(from, endValue, f);
				if (snapping)
				{
					p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
				}
				target.position = p;
			});
		}

		public static Tweener DOFade(this Material target, float endValue, float duration)
		{
			float from = target.color.a;
			return DOTween.Start(target, duration, f =>
			{
				Color c = target.color;
				c.a = from + (endValue - from) * f;
				target.color = c;
			});
		}

		public static int DOKill(this Transform target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
