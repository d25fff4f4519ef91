/*
 * Four blend modes, valued zero through three in declaration order.
 */
namespace Spine {
	public enum BlendMode {
		normal, additive, multiply, screen
	}
}
