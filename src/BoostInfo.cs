/*
 * Fills a grid with one ClanBoostItem per clan level, showing each level's boost against the
 * current clan level. The prefab slots are created only on the first InitBoostInfoDialog call and
 * are reused on later calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using data;

public class BoostInfo : MonoBehaviour 
{
    public GameObject uiGrid;
    public GameObject boostItemPrefab;
    private ClanBoostItem clanBoostItem;
    private IList<GameObject> boostsItemList = new List<GameObject>();
    public UILabel title;
    public UIButton backBtn;
    bool firstTime = true;

	void Start () {
	
	}
    public void CreateBoostItems(int goalsItemsCount)
    {
        for (int i = 0; i < goalsItemsCount; i++)
        {
            boostsItemList.Add(NGUITools.AddChild(uiGrid, boostItemPrefab));
        }
        firstTime = false;
    }
    public void InitBoostInfoDialog(IList<ClanLevelData> clanLevelDataList,int curClanLevel)
    {
        if (firstTime)
        {
            CreateBoostItems(clanLevelDataList.Count);
        }
		for (int i = 0; i < clanLevelDataList.Count; i ++)
		{
			clanBoostItem = boostsItemList[i].GetComponent<ClanBoostItem>();
			// Only the first boost of each level is shown, so every level needs at least one
			// boost.
			ClubBoostData clubBoostData = clanLevelDataList [i].ClanBoostsList [0];
			try
			{
                clanBoostItem.InitClanBoostItem(clubBoostData, clanLevelDataList[i].Level, curClanLevel);
			}
			 catch(System.Exception e)
			{
				 Debug.Log (e.Message);
				 Debug.Log (e.StackTrace);
				 throw e;
			}
		}
        title.text = "CLUB LEVELS BENEFITS";
        uiGrid.GetComponent<UIGrid>().Reposition();
    }
}
