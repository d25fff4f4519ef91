/// <summary>
/// Fish dialog of a friend's tank: read-only, closed by its button. Other code checks IsOpen so
/// that only one fish or egg dialog is open at a time.
/// </summary>
public class FriendsBirdDialog : Dialog
{
	public UIButton closeBtn;

	private void Start ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}
}
