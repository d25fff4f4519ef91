/*
 * Lists the current goals as rows in a scrollable grid. Rows are built once and then reused: Show
 * resets the scroll and refills them from the goal manager. UpdateGoalView rebuilds at once when
 * the dialog is open, or sets firstTime so the next Show rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using loader;

public class GoalsDialog : Dialog {
  public UILabel title;
  public UIButton closeBtn;
  public GameObject gridView;
  public GameObject goalItemPrefab;
  public UIWidget background;
  public UILabel levelUpLabel;
  public UIPanel gridPanel;

  private UIGrid uiGrid;
  private IList<GameObject> goalItemList = new List<GameObject> ();
  private GoalItem goalItem;
  public Camera uiCamera;

  /// <summary>
  /// True when the rows must be recreated on the next InitGoalView.
  /// </summary>
  private bool firstTime = true;

  // Use this for initialization
  void Start () {

  }

  public void CreateGoalItems (int goalsItemsCount) {
    uiGrid = gridView.GetComponent <UIGrid> ();
    for (int i = 0; i < goalsItemsCount; i++) {
      goalItemList.Add (NGUITools.AddChild (gridView, goalItemPrefab));
    }
    firstTime = false;
  }

  public void InitGoalView (IList<GoalData> goalDataList) {
    bool reposition = false;
    if (firstTime) {
      ClearView();
      CreateGoalItems (goalDataList.Count);
      reposition = true;
    }

    // Rows are matched to goals by index, so goalDataList needs at least as many entries as there
    // are rows.
    for (int i = 0; i < goalItemList.Count; i++) {
      goalItem = goalItemList [i].GetComponent <GoalItem> ();
      GoalData subData = goalDataList [i];
      try {
        goalItem.InitGoalItem (subData);
      } catch (System.Exception e) {
        Debug.Log (e.Message);
        Debug.Log (e.StackTrace);
        throw e;
      }
    }

    // Only newly created rows need laying out; refilled rows keep their positions.
    if (reposition) {
      uiGrid.Reposition ();
    }
  }

  public void UpdateGoalView (IList<GoalData> goalDataList) {
    ResetGridPosition();
    if (IsOpen)
    {
      ClearView();
      CreateGoalItems(goalDataList.Count);
      for (int i = 0; i < goalItemList.Count; i++)
      {
        goalItem = goalItemList[i].GetComponent<GoalItem>();
        GoalData subData = goalDataList[i];
        try
        {
          goalItem.InitGoalItem(subData);
        }
        catch (System.Exception e)
        {
          Debug.Log(e.Message);
          Debug.Log(e.StackTrace);
          throw e;
        }
      }
      uiGrid.Reposition();
    }
    else
    {
      // While closed, only the flag is set; the rebuild happens in the next Show through
      // InitGoalView.
      firstTime = true;
    }

  }

  public void ClearView () {
    // The list is emptied along with the destroyed children so it holds no references to removed
    // rows.
    goalItemList.Clear ();
    while (gridView.transform.childCount > 0) {
      NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
    }
  }

  public override void Show () {
    base.Show ();
    ResetGridPosition ();
    InitGoalView(GoalManager.getInstance().GetCurrentGoals(true));
    EventDelegate.Add (closeBtn.onClick, Hide);
  }

  public void ResetGridPosition () {
    gridPanel.GetComponent <UIScrollView> ().ResetPosition ();
  }
}
