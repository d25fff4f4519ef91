/*
 * Base MonoBehaviour for animated sprites: it keeps the current atlas region, reports that
 * region's packed width and height, and returns null from GetData unless a subclass overrides it.
 */
using UnityEngine;
using data;
using manager;

public class BaseAnimation : MonoBehaviour {


	public BaseAnimation() {
	}
	public static readonly string ANIM_NAME_SWIM = "swim";
	public static readonly string ANIM_NAME_EAT = "eat";
	public static readonly string ANIM_NAME_RANDOM = "random";
	public static readonly string ANIM_NAME_FINGER = "action";
	public static readonly string ANIM_NAME_STAND = "idle";
	
	public texturePacker.AtlasRegion curRegion { get; set;}
	

	void Start () {
	
	}
	
	void Update () {
	
	}

	public virtual GlobalData GetData() {
		return null;
	}

	public float getWidth() {
		return curRegion.packedWH.x;
	}
	
	public float getHeight() {
		return curRegion.packedWH.y;
	}
}
