// Stand-in for the Spine runtime's AtlasPage: one texture page of an atlas, as named in the
// TextureLoader interface. This stand-in reads no atlas files, so a page carries nothing.
namespace Spine
{
	public class AtlasPage
	{
	}
}
