using UnityEngine;
using DG.Tweening;
using data;

/// <summary>
/// Inbox tab. It has fields but no behaviour.
/// </summary>
public class InboxTab : MonoBehaviour {
  public GameObject gridView;
  public GameObject inboxItemPrefab;

  private UIGrid uiGrid;
  private InboxItem inboxItem;
  public Camera uiCamera;
  // Use this for initialization
  void Start () {

  }

  // Update is called once per frame
  void Update () {
  }
}
