// Stand-in for NGUI's EventDelegate: a callback kept in a list that Add, Set, Remove and Execute
// work on. Part of the NGUI stand-in, which does no rendering.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool isValid { get { return mCallback != null; } }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>
	/// Runs every delegate of the list in order. A callback may change the list (clear it, add to
	/// it); the walk goes on from the same place in the changed list.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	/// <summary>Appends the callback, unless an equal one (same target and method) is already in the list.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = list.Find(d => d != null && d.mCallback == callback);
		if (del != null) return del;
		del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].mCallback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
