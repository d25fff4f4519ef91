/*
 * Fills one clan row from a ClanData: flag sprite, name, access text, member count against the
 * configured maximum, and level.
 */
using UnityEngine;
using data;


public class ClanItem : MonoBehaviour {

	public UISprite clanImage;
	public UILabel clanName;
	public UILabel clanAccess;
	public UILabel clanMembersCount;
	public UILabel clanLevel;
	
	public ClanData clanData;

	void Start () {
		
	}
	
	public void InitClanItem (ClanData clanData)
	{
		this.clanData = clanData;
		// A null icon keeps the prefab's sprite.
		if(clanData.icon != null)
			clanImage.spriteName = clanData.icon;
		
		clanName.text = clanData.name;
		clanAccess.text = clanData.getClanAccessability();
		// For example, 12 members with a maximum of 50 shows 12/50.
		clanMembersCount.text = clanData.getMembersDataList().Count +"/"+ DataManager.GetInstanse().userData.configData.maxMembersInClan;
		clanLevel.text = clanData.clanLevel+"";
	}

	void Update () {
	
	}
}
