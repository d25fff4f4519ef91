// Stand-in for the (old, global-namespace) Spine-Unity SkeletonDataAsset: holds the skeleton file,
// atlases and scale and hands out one blank SkeletonData (slots, skins and animations made on
// demand by name) with its AnimationStateData until Reset.
using Spine;
using UnityEngine;

[StandIn]
public class SkeletonDataAsset : ScriptableObject
{
	public AtlasAsset[] atlasAssets;
	public MyTextAsset skeletonJSON;
	public float scale = 1f;

	SkeletonData skeletonData;
	AnimationStateData stateData;

	public void Reset()
	{
		skeletonData = null;
		stateData = null;
	}

	public SkeletonData GetSkeletonData()
	{
		if (skeletonData == null)
		{
			skeletonData = new SkeletonData();
		}
		return skeletonData;
	}

	public AnimationStateData GetAnimationStateData()
	{
		if (stateData == null)
		{
			stateData = new AnimationStateData(GetSkeletonData());
		}
		return stateData;
	}
}
