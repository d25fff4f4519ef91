namespace util
{
	/// <summary>
	/// The game's names for DOTween eases. The goal and gift rows import it as Ease, in place of
	/// DG.Tweening.Ease; they pass no ease of their own, so it declares none.
	/// </summary>
	public static class TweenEase
	{
	}
}
