/*
 * A dialog that lists boosts in a grid under the title of the level that unlocks them. It grows
 * its pool of prefab slots to fit the list and reuses the slots it already has.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using data;

public class BoostInfoDialog : Dialog
{
    public GameObject uiGrid;
    public GameObject boostItemPrefab;
    private ClanBoostItem clanBoostItem;
    private IList<GameObject> boostsItemList = new List<GameObject>();
    public UILabel title;

    bool firstTime = true;

    /// <summary>
    /// The new modifier hides Dialog.Show instead of overriding it, so a call made through a Dialog
    /// reference skips this method.
    /// </summary>
    public new void Show()
    {
        base.Show();
    }

    public void CreateBoostItems(int goalsItemsCount)
    {
        for (int i = 0; i < goalsItemsCount; i++)
        {
            boostsItemList.Add(NGUITools.AddChild(uiGrid, boostItemPrefab));
        }
        firstTime = false;
    }
    /// <summary>
    /// Slots are created on the first call and added later when a longer list is passed.
    /// </summary>
    public void InitBoostInfoDialog(IList<ClubBoostData> boostDataList, int nextClanLevel)
    {
        if (firstTime || boostDataList.Count > boostsItemList.Count)
        {
            // Creates only the missing slots: with 3 slots and 5 boosts it adds 2. When the list
            // is shorter, the extra slots stay in the grid unchanged.
            CreateBoostItems(boostDataList.Count - boostsItemList.Count);
        }
        for (int i = 0; i < boostDataList.Count; i++)
        {
            clanBoostItem = boostsItemList[i].GetComponent<ClanBoostItem>();
            ClubBoostData clubBoostData = boostDataList[i];
            try
            {
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                Debug.Log(e.StackTrace);
                throw e;
            }

        }
        title.text = "Unlocks at level " + nextClanLevel;
        uiGrid.GetComponent<UIGrid>().Reposition();
    }
}
