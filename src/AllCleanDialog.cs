/*
 * Fills its title and description from string constants once on Start and closes itself when OK is
 * tapped.
 */
using UnityEngine;

public class AllCleanDialog : Dialog
{
	public UILabel title;

	public UILabel description;

	public UIButton okBtn;

	private void Start()
	{
		title.text = StringsConstants.allCleanTitle;
		description.text = StringsConstants.cleanCageDesc;
		EventDelegate.Add(okBtn.onClick, Hide);
	}

	private void Update()
	{
	}
}
