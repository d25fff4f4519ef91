/*
 * Shows the breeding-completed text from StringsConstants and hides itself when OK is clicked.
 */
using UnityEngine;

public class BreedCompletedDialog : Dialog
{
    public UILabel title;
    public UILabel description;
    public UIButton okBtn;

    void Start()
    {
        title.text = StringsConstants.breedTitle;
        description.text = StringsConstants.breedNote;
        EventDelegate.Add(okBtn.onClick, Hide);
    }

    void Update()
    {

    }
}
