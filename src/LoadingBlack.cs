/*
 * Black loading view that cycles status texts at random 2 to 8 second intervals and animates
 * trailing dots. It also has a one-shot hide event that is cleared after firing.
 */
using UnityEngine;

public class LoadingBlack : MonoBehaviour {
	
	public event Dialog.DialogAction onHide;
	public UILabel loadingLabel;
	public UILabel dotLabel;
	private float currontTime = 0f;
	private readonly float MIN_TIME = 2f; 
	private readonly float MAX_TIME = 8f;
	/// <summary>
	/// Not readonly: the first text change comes after 4 seconds, and each later interval is drawn
	/// again in the 2 to 8 second range.
	/// </summary>
	private float LABEL_CHANGE_TIME = 4f; 
	private readonly float DOT_ANIM_TIME = 0.5f;
	
	public bool isOpen=false;
	
	private int textIndex = 0;
	private float dotCurrTime = 0f;
	
	private bool isInputsDisabled = true;
	
	private string[] LOADING_TEXTS = new string[] {"Fish are waking up", "Swimming there", "Getting ready", "Cleaning the ocean",
		"Getting back from a friend", "Attending fish-y business", "Getting dressed", "Shopping", "Getting ready"}; 
	public void onLoadingBlackHide()
	{
		if (onHide != null)
		{
			onHide();
			onHide = null;
		}
	}

	public void Start(){
		currontTime = 0f;
		textIndex = 0;
	}

	public void Update(){
		if (currontTime >= LABEL_CHANGE_TIME){ 
			currontTime = 0f; 
			// The index wraps to 0 after the last text, so the list repeats.
			if (textIndex >= LOADING_TEXTS.Length) {
				textIndex = 0;
			}
			loadingLabel.text = LOADING_TEXTS[textIndex];
			textIndex++; 
			LABEL_CHANGE_TIME = Random.Range(MIN_TIME, MAX_TIME);
		}
		currontTime += Time.deltaTime; 
		DotAnimation();
	}
	
	public void DotAnimation() {
		// Every 0.5 seconds " ." is appended, so the label goes "", " .", " . .", " . . ."; at
		// length 6 it resets to empty.
		if (dotCurrTime >= DOT_ANIM_TIME && dotLabel.text.Length < 6)
		{
			dotCurrTime = 0f; 
			dotLabel.text = dotLabel.text + " ."; 
		}
		else if (dotCurrTime >= DOT_ANIM_TIME && dotLabel.text.Length == 6){
			dotCurrTime = 0f; 
			dotLabel.text = string.Empty;
		}
		
		dotCurrTime += Time.deltaTime; 
	}
	
	void OnTouchDown()
	{
	}
}
