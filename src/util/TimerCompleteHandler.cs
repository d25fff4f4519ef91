/*
 * Delegate with no parameters or result, for timer completion callbacks.
 */
namespace util
{
	public delegate void TimerCompleteHandler();
}
