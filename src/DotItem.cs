using UnityEngine;

/// <summary>
/// One paging dot under the shop list; its toggle is on for the page shown.
/// </summary>
public class DotItem : MonoBehaviour
{
	public UIToggle dotToggleBtn;
}
