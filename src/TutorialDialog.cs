/*
 * Six-page static tutorial: Start lays the items out one item width apart, MoveRight and MoveLeft
 * slide the container by that width, and Hide may open the gift dialog or animate the goal button.
 */
using UnityEngine;
using util;

public class TutorialDialog : Dialog
{

	public GameObject tutorialObjects;
	public GameObject[] tutorialItems;

	private float itemWidth;

	private static readonly int itemsCount = 6;
	private bool isFirstTime = false;

	public void Start()
	{
		// Item width is the world-space width of a third of the screen, the distance between plane
		// points at pixel 0 and Screen.width / 3; tutorialItems needs at least six entries.
		Vector2 itemLeftPosition = Util.GetWorldPositionOnPlane(new Vector2(Screen.width / 3, Screen.height / 3), 0) - Util.GetWorldPositionOnPlane(Vector2.zero, 0);
		itemWidth = itemLeftPosition.x;

		for (int i = 1; i < itemsCount; i++) {
			tutorialItems [i].transform.position = new Vector2 (tutorialItems [i - 1].transform.position.x + itemWidth, tutorialItems [i - 1].transform.position.y);
		}
	}

	public void Show(bool isFirstTime = false)
	{
		base.Show ();
		this.gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		this.isFirstTime = isFirstTime;
	}

	public void MoveRight()
	{
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", -itemWidth, "time", 0.4f));
	}

	public void MoveLeft()
	{
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", itemWidth, "time", 0.4f));
	}

	public void CloseDialog()
	{
		Hide();
	}

	public override void Hide() {
		base.Hide ();
		if (!DataManager.GetInstanse().userData.hasGiftBox) {
			Camera.main.GetComponent<GameScene>().giftContentDialogScript.Show();
		}
		// The goal button animates once per first-time Show because the flag is cleared here.
		if (isFirstTime) {
			Camera.main.GetComponent<GameScene>().AnimateGoalBtn();
			isFirstTime = false;
		}
	}

	public override void TweenDialog() {
	}
}
