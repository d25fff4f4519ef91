/*
 * Loading view with a one-shot hide event: onLoadingHide fires the subscribers, then clears them.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	public event Dialog.DialogAction onHide;
	
	public UILabel loadingLabel { get; set; }

	public bool isOpen=false;

	private bool isInputsDisabled = true;
	
	public void onLoadingHide()
	{
		if (onHide != null)
		{
			onHide();
			onHide = null;
		}
	}

	void OnTouchDown()
	{
	}
}
