// Stand-in for the (old, global-namespace) Spine-Unity SkeletonUtility: here only its helper that
// turns a bounding-box attachment into a PolygonCollider2D on a GameObject.
using Spine;
using UnityEngine;

[StandIn]
public class SkeletonUtility : MonoBehaviour
{
	public static PolygonCollider2D AddBoundingBoxAsComponent(BoundingBoxAttachment box, GameObject gameObject)
	{
		float[] vertices = box.Vertices;
		Vector2[] points = new Vector2[vertices.Length / 2];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = new Vector2(vertices[i * 2], vertices[i * 2 + 1]);
		}
		PolygonCollider2D collider = gameObject.AddComponent<PolygonCollider2D>();
		collider.points = points;
		return collider;
	}
}
