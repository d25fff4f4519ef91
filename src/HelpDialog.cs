/*
 * Opens a help panel whose close button hides it again.
 */
using DG.Tweening;

public class HelpDialog : Dialog {
	public UIButton closeBtn;

	public override void Show () {
		base.Show ();
		EventDelegate.Add (closeBtn.onClick, delegate {
			Hide();
		});
	}
}
