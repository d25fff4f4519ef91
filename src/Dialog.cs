using UnityEngine;

/// <summary>
/// Base of every popup dialog. Show activates the dialog and scales it in; it counts as ready
/// (closable by a tap outside it) once that tween has finished. Hide deactivates it at once.
/// The static events tell the input controller to switch the touches behind dialogs off and on.
/// </summary>
public class Dialog : MonoBehaviour
{
	public delegate void DialogAction();

	/// <summary>
	/// Raised by Show before the dialog counts as open, so the listeners switch off what lies
	/// behind it and leave the new dialog alone.
	/// </summary>
	public static event DialogAction onDialogOpened;

	/// <summary>
	/// Raised by Hide after the dialog stopped counting as open.
	/// </summary>
	public static event DialogAction onDialogClosed;

	public event DialogAction onShow;

	/// <summary>
	/// Listeners stay registered after they run; one-shot listeners remove themselves.
	/// </summary>
	public event DialogAction onHide;

	/// <summary>
	/// A modal dialog cannot be closed with the back key; Hide clears the flag.
	/// </summary>
	public bool modalDialog;

	/// <summary>
	/// A dialog waiting for this one to close, so popups queue instead of stacking.
	/// </summary>
	public Dialog dialogToShow;

	/// <summary>
	/// Starting size of the show tween, relative to the dialog's own scale.
	/// </summary>
	private static readonly float TWEEN_START_SCALE = 0.8f;
	private static readonly float TWEEN_TIME = 0.2f;

	private Vector3 dialogScale;
	private bool dialogScaleKnown;

	public bool IsOpen { get; set; }

	public bool IsReady { get; set; }

	public virtual void Show()
	{
		if (onDialogOpened != null)
		{
			onDialogOpened();
		}
		gameObject.SetActive(true);
		IsOpen = true;
		IsReady = false;
		TweenDialog();
		if (onShow != null)
		{
			onShow();
		}
	}

	public virtual void Hide()
	{
		IsOpen = false;
		IsReady = false;
		modalDialog = false;
		gameObject.SetActive(false);
		if (onDialogClosed != null)
		{
			onDialogClosed();
		}
		if (onHide != null)
		{
			onHide();
		}
	}

	/// <summary>
	/// Scales the dialog from TWEEN_START_SCALE up to its own size; iTween calls OnTweenComplete
	/// at the end. Dialogs that override this without a tween never become ready, so only their
	/// own buttons close them.
	/// </summary>
	public virtual void TweenDialog()
	{
		if (!dialogScaleKnown)
		{
			dialogScale = transform.localScale;
			dialogScaleKnown = true;
		}
		transform.localScale = dialogScale * TWEEN_START_SCALE;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", dialogScale, "time", TWEEN_TIME,
		                                       "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnTweenComplete"));
	}

	public virtual void OnTweenComplete()
	{
		IsReady = true;
	}

	/// <summary>
	/// Per-frame hook for dialogs that refresh timers or scroll state while open.
	/// </summary>
	public virtual void Update()
	{
	}
}
