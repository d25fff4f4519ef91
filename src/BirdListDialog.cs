/*
 * Shows the player's birds in a scrolling NGUI grid, one BirdListItem per BirdController. The
 * first Show builds the items from DataManager's bird list through InitBirdListDialog, which sets
 * wasInited. Until that flag is set, most public methods return without doing anything. Items are
 * kept in birdListItemList, and removal, age changes and renames find their item by userBirdId.
 * Each Show repositions the grid, refreshes timers, the empty-list label and the gender counts,
 * then scrolls back to the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using creature;
using data;

public class BirdListDialog : Dialog 
{
	UIGrid uiGrid;
	public GameObject gridView;
	public GameObject birdListItemPrefab;
	public GameObject scrollViewObject;
	private IList<BirdListItem> birdListItemList = new List<BirdListItem>();
	private IList<BirdController> birdList = new List<BirdController>();
	/// <summary>
	/// Set once by InitBirdListDialog, so any calls made before the first Show are ignored.
	/// </summary>
	private bool wasInited = false;
	private GameScene gameScene;

    private int currentGiftsCount = 0;
	private BirdListItem birdListItem;
	public UILabel noBirdsLabel;
	/// <summary>
	/// Running suffix for item names, reset only by ClearView.
	/// </summary>
	int itemsCounter = 0;
	int maleCount = 0;
	int femaleCount = 0;
	public UILabel maleCountLabel;
	public UILabel femaleCountLabel;

    public override void Show()
	{
		base.Show();
        if (!wasInited)
        {
            // Later shows reuse the items built here instead of creating them again.
            InitBirdListDialog(DataManager.GetInstanse().birdObjects);
        }
		uiGrid.Reposition();
		UpdateBirdListTimer();
		SetNoBirdsLabel ();
		SetGenderCount ();
        ResetGridPosition();
    }

	public override void Hide()
	{
		base.Hide();
		maleCount = 0;
		femaleCount = 0;
		// Any exception from the analytics call is caught and ignored, so hiding still completes.
		try
		{
			gameScene.googleAnalytics.LogEvent(new EventHitBuilder().
				SetEventCategory ("Bird List Show").
				SetEventAction ("Cage #" + DataManager.GetInstanse().userData.curCage).
				SetEventLabel ("User Level: " + DataManager.GetInstanse().userData.level).
				SetEventValue (1));
		}
		catch (System.Exception e)
		{
			
		}
	}

   public void SetNoBirdsLabel()
    {
        if (!wasInited)
            return;

        if (DataManager.GetInstanse().birdObjects.Count > 0)
        {
            noBirdsLabel.gameObject.SetActive(false);
        }
        else
        {
            noBirdsLabel.gameObject.SetActive(true);
        }
    }

	public void SetGenderCount()
	{
		if (!wasInited)
			return;

		femaleCount = 0;
		maleCount =  0;

		// Every item whose gender is not BirdData.female is counted as male.
		for (int i = 0; i < birdListItemList.Count; i ++)
		{
			if (birdListItemList[i].birdData.gender == BirdData.female)
			{
				femaleCount++;
			}
			else
			{
				maleCount++;
			}
		}

		maleCountLabel.text = maleCount.ToString();
		femaleCountLabel.text = femaleCount.ToString();
	}



	public void CreateBirdListItem(BirdController birdController)
	{
		if (!wasInited)
			return;

		try 
		{
			BirdListItem item = NGUITools.AddChild(gridView, birdListItemPrefab).GetComponent<BirdListItem>();
			item.InitBirdListItem(birdController);
			
            // The name is the specie as five digits followed by the counter as five digits, so
            // specie "7" with counter 3 gives "0000700003". The grid's alphabetic sort then groups
            // items by specie in creation order. A non-numeric specie makes int.Parse throw, which
            // is logged and rethrown before the item is added to the list.
            item.gameObject.name = int.Parse(birdController.birdData.specie).ToString("00000") + (itemsCounter++).ToString("00000");
			birdListItemList.Add(item);
		} 
		catch (System.Exception e)
		{
			Debug.Log (e.Message);
			Debug.Log (e.StackTrace);
			throw e;
		}

		gridView.GetComponent<UIGrid>().Reposition();
	}

	public void RemoveBirdListItem(BirdController bc)
	{
		if(!wasInited)
			return;

		for (int i = 0; i < birdListItemList.Count; i++)
		{

			BirdListItem item = birdListItemList[i];
			if (item.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
			{
				// Removing the item while looping by index works only because the loop breaks
				// right afterwards.
				birdListItemList.Remove(item);
				NGUITools.Destroy(item.gameObject);
				uiGrid.Reposition();
				scrollViewObject.GetComponent<UIScrollView>().panel.Invalidate(true);
				break;
			}
		}
	}

	public void ChangeItemAge(BirdController bc)
	{
		if (!wasInited)
			return;
		for (int i = 0; i < birdListItemList.Count; i++)
		{
			BirdListItem item = birdListItemList[i];
			if (item.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
			{
				item.ChangeAge(bc.birdData);
				break;
			}
		}
	}

	public void UpdateGrow()
	{
		if(!wasInited)
			return;
		for(int i = 0; i< birdListItemList.Count; i++)
		{
			birdListItemList[i].UpdateGrow();
		}
	}

	public void UpdateBirdListTimer()
	{
		if(!wasInited)
			return;
		for(int i = 0; i< birdListItemList.Count; i++)
		{
			birdListItemList[i].UpdateTimer();
		}
	}
    public void InitBirdListDialog(IList<BirdController> listData)
    {
        if (!wasInited)
        {
            wasInited = true;
            this.gameScene = Camera.main.GetComponent<GameScene>();
            uiGrid = gridView.GetComponent<UIGrid>();
            uiGrid.sorting = UIGrid.Sorting.Alphabetic;
            // Keeps the passed list itself, so UpdateObjects later rebuilds from that list's
            // current contents.
            birdList = listData;
            CreateBirdsList();
        }
    }

    public void CreateBirdsList()
    {
        currentGiftsCount = birdList.Count;

        for (int i = 0; i < birdList.Count; i++)
        {
            CreateBirdListItem(birdList[i]);
        }
    }
    public void ClearView()
    {
        birdListItemList.Clear();
		itemsCounter = 0;
        // The loop ends only when childCount reaches zero, so each Destroy call must take its
        // child out of the grid at once.
        while (gridView.transform.childCount > 0)
        {
            NGUITools.Destroy(gridView.transform.GetChild(0).gameObject);
        }
    }
    public void UpdateObjects()
    {
        if (!wasInited)
            return;
        // Drops every item and resets the counter before recreating one item per bird.
        ClearView();
        CreateBirdsList();
    }

    public void BirdRename(BirdController bc)
    {
        if (!wasInited) 
        {
            return;
        }
        for (int i = 0; i < birdListItemList.Count; i++)
        {
            BirdListItem item = birdListItemList[i];
            if (item.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
            {
                item.UpdateBirdNameInView();
                break;
            }
        }
    }

    public void ResetGridPosition()
    {
        scrollViewObject.GetComponent<UIScrollView>().ResetPosition();
    }
}
