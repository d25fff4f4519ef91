namespace util
{
	/// <summary>
	/// Name kept for the goal and gift rows, which import it as Table; they lay their reward
	/// tables out with NGUI's UITable and call nothing of this class.
	/// </summary>
	public static class Table
	{
	}
}
