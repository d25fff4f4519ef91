// Stand-in for the (old, global-namespace) Spine-Unity AtlasAsset: holds the atlas text and the
// materials of its pages. The atlas text is not read, as nothing is drawn.
using UnityEngine;

[StandIn]
public class AtlasAsset : ScriptableObject
{
	public MyTextAsset atlasFile;
	public Material[] materials;

	/// <summary>Drops what was built from the atlas text; this stand-in builds nothing from it.</summary>
	public void Reset()
	{
	}
}
