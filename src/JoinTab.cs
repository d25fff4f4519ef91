using UnityEngine;

/// <summary>
/// Holds references for a clan list; it has no behaviour yet.
/// </summary>
public class JoinTab : MonoBehaviour {

	public GameObject gridView; //grid displaying all the available clans
	public GameObject clanItemPrefab; //a prefab representing a clan
	private UIGrid uiGrid;
	private ClanItem clanItem;
	public Camera uiCamera; //our ui camera
	
	void Start () {
	}
	
	void Update () {
	}

}
