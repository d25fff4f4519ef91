// Stand-in for the (old, global-namespace) Spine-Unity SkeletonRenderer: builds the Skeleton from
// its SkeletonDataAsset on Awake and on Reset. No mesh is made or drawn.
using Spine;
using UnityEngine;

[StandIn]
[RequireComponent(typeof(MeshRenderer))]
public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public bool calculateNormals;

	[System.NonSerialized]
	public Skeleton skeleton;

	public virtual void Awake()
	{
		Reset();
	}

	public virtual void Reset()
	{
		skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : new SkeletonData());
		if (!string.IsNullOrEmpty(initialSkinName))
		{
			skeleton.SetSkin(initialSkinName);
		}
	}

	public virtual void LateUpdate()
	{
		if (skeleton != null)
		{
			skeleton.UpdateWorldTransform();
		}
	}
}
