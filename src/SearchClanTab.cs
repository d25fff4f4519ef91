using UnityEngine;

/// <summary>
/// Clan search tab with no behaviour yet.
/// </summary>
public class SearchClanTab : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
