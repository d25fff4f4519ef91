// Stand-in for the (old, global-namespace) Spine-Unity SkeletonDataAsset: holds the skeleton file,
// atlases and scale and hands out one SkeletonData with the skeleton file's width and height (slots,
// skins and animations made on demand by name) with its AnimationStateData until Reset.
using System;
using System.Collections.Generic;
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
			if (skeletonJSON != null && MiniJSON.Json.Deserialize(skeletonJSON.text) is Dictionary<string, object> file
				&& file.TryGetValue("skeleton", out object skeleton) && skeleton is Dictionary<string, object> size)
			{
				skeletonData.Width = size.TryGetValue("width", out object width) ? Convert.ToSingle(width) : 0f;
				skeletonData.Height = size.TryGetValue("height", out object height) ? Convert.ToSingle(height) : 0f;
			}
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
