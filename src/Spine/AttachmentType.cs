/*
 * Four attachment kinds, valued zero through three in declaration order.
 */
namespace Spine {
	public enum AttachmentType {
		region, boundingbox, mesh, skinnedmesh
	}
}
