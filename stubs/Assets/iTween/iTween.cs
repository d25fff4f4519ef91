// Stand-in for the iTween animation script: each call adds an iTween component to the object, which
// moves, scales, rotates, fades or shakes it over "time" seconds (after "delay") on the engine's
// frames, then sends "oncomplete" by name to "oncompletetarget" (default: the object itself).
// Without "easetype" the motion is linear.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each tween runs as its own component: it waits out "delay", takes its start values on the first
/// frame after that in Begin, then eases by elapsed / time each Update. Unlike iTween, a "speed"
/// argument is ignored, so the length always comes from "time" (1 second by default).
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeOutSine,
		easeOutBounce
	}

	enum Kind { MoveTo, MoveBy, MoveAdd, ScaleTo, RotateBy, FadeTo, Shake }

	Kind kind;
	Hashtable args;
	float time;
	float delay;
	float elapsed;
	bool started;
	bool finished;
	bool isLocal;
	object ease;
	Vector3 from;
	Vector3 to;
	Vector3[] points;
	Renderer[] renderers;
	float[] startAlphas;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }

	public static void MoveTo(GameObject target, Vector3 position, float time) { Launch(target, Kind.MoveTo, Hash("position", position, "time", time)); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }

	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveAdd, args); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }

	/// <summary>Amounts are in full turns (1 = 360 degrees).</summary>
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }

	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.FadeTo, args); }

	public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, Kind.FadeTo, Hash("alpha", alpha, "time", time)); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Shake, Hash("amount", amount, "time", time)); }

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		// Keys are matched without regard to case ("onCompleteTarget" = "oncompletetarget").
		tween.args = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			tween.args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		tween.time = tween.Float("time", 1f);
		tween.delay = tween.Float("delay", 0f);
		tween.isLocal = tween.args["islocal"] is bool && (bool)tween.args["islocal"];
		// Only EaseType values are honoured here. Real iTween also accepts the ease as a string
		// name; this stub stores such a string but eases it linearly.
		tween.ease = tween.args["easetype"];
	}

	float Float(string key, float fallback)
	{
		object value = args[key];
		return value == null ? fallback : Convert.ToSingle(value);
	}

	Vector3 Amount()
	{
		object amount = args["amount"];
		return amount is Vector3 ? (Vector3)amount : new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f));
	}

	/// <summary>The given vector (or transform's value) when set, else the current one with x/y/z overridden.</summary>
	Vector3 Target(string key, Vector3 current, bool scale)
	{
		object value = args[key];
		if (value is Vector3)
		{
			return (Vector3)value;
		}
		if (value is Transform)
		{
			Transform t = (Transform)value;
			return scale ? t.localScale : (isLocal ? t.localPosition : t.position);
		}
		return new Vector3(Float("x", current.x), Float("y", current.y), Float("z", current.z));
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set
		{
			if (isLocal)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}

	void Begin()
	{
		started = true;
		switch (kind)
		{
			case Kind.MoveTo:
				from = Position;
				Vector3[] path = args["path"] as Vector3[];
				if (path != null && path.Length > 0)
				{
					points = new Vector3[path.Length + 1];
					points[0] = from;
					path.CopyTo(points, 1);
				}
				else
				{
					to = Target("position", from, false);
				}
				break;
			case Kind.MoveBy:
				from = Position;
				to = from + transform.rotation * Amount();
				break;
			case Kind.MoveAdd:
				from = Position;
				to = from + Amount();
				break;
			case Kind.ScaleTo:
				from = transform.localScale;
				to = Target("scale", from, true);
				break;
			case Kind.RotateBy:
				from = transform.localEulerAngles;
				to = from + Amount() * 360f;
				break;
			case Kind.FadeTo:
				renderers = GetComponentsInChildren<Renderer>();
				startAlphas = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
				{
					startAlphas[i] = renderers[i].material.color.a;
				}
				break;
			case Kind.Shake:
				from = Position;
				to = Amount();
				break;
		}
		Send("onstart", "onstarttarget", "onstartparams");
	}

	void Update()
	{
		if (finished)
		{
			return;
		}
		if (!started)
		{
			if (delay > 0f)
			{
				delay -= Time.deltaTime;
				return;
			}
			Begin();
		}
		elapsed += Time.deltaTime;
		float t = time > 0f ? Math.Min(1f, elapsed / time) : 1f;
		Apply(Ease(t), t);
		if (t >= 1f)
		{
			finished = true;
			Send("oncomplete", "oncompletetarget", "oncompleteparams");
			Destroy(this);
		}
	}

	void Apply(float e, float t)
	{
		switch (kind)
		{
			case Kind.MoveTo:
				if (points != null)
				{
					// The path is walked as straight segments, and each segment gets an equal
					// share of the eased progress whatever its length. For example, e = 0.5 over 3
					// points gives along = 1 and i = 1, which lands exactly on points[1]. Real
					// iTween instead follows a curve through the points.
					float along = e * (points.Length - 1);
					int i = Math.Min((int)along, points.Length - 2);
					Position = Vector3.Lerp(points[i], points[i + 1], along - i);
				}
				else
				{
					Position = Vector3.Lerp(from, to, e);
				}
				break;
			case Kind.MoveBy:
			case Kind.MoveAdd:
				Position = Vector3.Lerp(from, to, e);
				break;
			case Kind.ScaleTo:
				transform.localScale = Vector3.Lerp(from, to, e);
				break;
			case Kind.RotateBy:
				transform.localEulerAngles = Vector3.Lerp(from, to, e);
				break;
			case Kind.FadeTo:
				float alpha = Float("alpha", 0f);
				for (int i = 0; i < renderers.Length; i++)
				{
					Color c = renderers[i].material.color;
					c.a = startAlphas[i] + (alpha - startAlphas[i]) * e;
					renderers[i].material.color = c;
				}
				break;
			case Kind.Shake:
				// The shake dies down over the time and ends back where it started.
				float left = 1f - t;
				Position = from + new Vector3(UnityEngine.Random.Range(-to.x, to.x) * left, UnityEngine.Random.Range(-to.y, to.y) * left, UnityEngine.Random.Range(-to.z, to.z) * left);
				break;
		}
	}

	float Ease(float t)
	{
		if (ease is EaseType && (EaseType)ease == EaseType.easeOutSine)
		{
			return (float)Math.Sin(t * Math.PI / 2);
		}
		if (ease is EaseType && (EaseType)ease == EaseType.easeOutBounce)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
		return t;
	}

	void Send(string nameKey, string targetKey, string paramsKey)
	{
		string method = args[nameKey] as string;
		if (method == null)
		{
			return;
		}
		GameObject receiver = args[targetKey] as GameObject;
		if (receiver == null)
		{
			receiver = gameObject;
		}
		object value = args[paramsKey];
		if (value != null)
		{
			receiver.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
	}
}
