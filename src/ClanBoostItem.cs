/*
 * Fills one clan boost row by comparing its clanLevel with the clan's current level. Levels above
 * the current one show an overlay and the required experience, and the current level gets the
 * selected background. Without clan data, only the name, level and percentage are set.
 */
using UnityEngine;
using data;

public class ClanBoostItem : MonoBehaviour {

	public UISprite boostBg;
	public UISprite boostBgOverlap;
	public UISprite boostImage;
	public UILabel percentage;
	public UILabel level;
	public UILabel requiredExp;
	public UILabel boostName;

	private ClubBoostData clubBoostData;

	public void InitClanBoostItem(ClubBoostData clubBoostData, int clanLevel, int curClanLevel){
		this.clubBoostData = clubBoostData;

		level.text = clanLevel.ToString();
		boostName.text = clubBoostData.BoostName;
		percentage.text = "+" + clubBoostData.ClubBoostValue.ToString() + "%";


		// Only the spin-upgrade type changes the sprite; other types keep the current one.
		if (clubBoostData.ClubBoostType.Equals(ClubBoostData.BOOST_TYPE_SPIN_UPGRADE)) {
			boostImage.spriteName = "spin_upgrade";
		}

		if (DataManager.GetInstanse().userData.clanData != null) {
			if (curClanLevel < clanLevel) {
				boostBg.spriteName = "boost_list_bg";
				boostBgOverlap.gameObject.SetActive(true);
				requiredExp.gameObject.SetActive(true);
				boostName.gameObject.SetActive(false);
				// Required experience is read from the clan level list at clanLevel - 2. For
				// example, level 3 reads the MaxExp of entry 1.
				requiredExp.text = "Required Exp: " + DataManager.GetInstanse().userData.clanLevelDataList[clanLevel - 2].MaxExp.ToString();
			} else {
				boostName.gameObject.SetActive(true);
				requiredExp.gameObject.SetActive(false);
				boostBgOverlap.gameObject.SetActive(false);
			}

			if (curClanLevel == clanLevel) {
				boostBg.spriteName = "boost_list_bg_selected";
			} else {
				boostBg.spriteName = "boost_list_bg";
			}
		}
	}
}
