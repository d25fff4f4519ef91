// Stand-in for the Spine runtime's attachment kinds (what a skin puts in a slot). No meshes are
// drawn here; a bounding box keeps its polygon as flat x,y pairs in Vertices.
namespace Spine
{
	public abstract class Attachment
	{
		public string Name { get; private set; }

		protected Attachment(string name)
		{
			Name = name;
		}
	}

	public class RegionAttachment : Attachment
	{
		public RegionAttachment(string name) : base(name) { }
	}

	public class MeshAttachment : Attachment
	{
		public MeshAttachment(string name) : base(name) { }
	}

	public class SkinnedMeshAttachment : Attachment
	{
		public SkinnedMeshAttachment(string name) : base(name) { }
	}

	public class BoundingBoxAttachment : Attachment
	{
		public float[] Vertices = new float[0];

		public BoundingBoxAttachment(string name) : base(name) { }
	}
}
