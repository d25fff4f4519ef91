/// <summary>
/// Information card about the egg types breeding can give; its only button closes it.
/// </summary>
public class EggTypesDialog : Dialog
{
	public UIButton closeBtn;

	public override void Show ()
	{
		base.Show ();
		closeBtn.onClick.Clear ();
		EventDelegate.Add (closeBtn.onClick, Hide);
	}
}
