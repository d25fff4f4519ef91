/*
 * Declares AssetManager in the manager namespace, an empty class with no members.
 */
namespace manager
{
	public class AssetManager
	{
	}

}
