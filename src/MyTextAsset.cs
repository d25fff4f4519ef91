using UnityEngine;

/// <summary>
/// A text asset built at run time, so Spine skeletons and atlases can be read from downloaded
/// files (text and bytes set by the caller) or copied from a loaded resource.
/// </summary>
public class MyTextAsset : TextAsset
{
	public MyTextAsset()
	{
	}

	/// <summary>
	/// Copies the text, bytes and name of source.
	/// </summary>
	public MyTextAsset(TextAsset source)
	{
		text = source.text;
		bytes = source.bytes;
		name = source.name;
	}
}
