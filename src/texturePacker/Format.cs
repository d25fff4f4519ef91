using UnityEngine;

namespace texturePacker
{
	/// <summary>
	/// Values start at 3, so default(Format) is 0, which matches no member.
	/// </summary>
	public enum Format
	{
		RGBA888 = 3,
		RGBA8888 = 4
	}

	public enum TextureFilter { // GL constants as values
		Nearest = 9728, 
		Linear = 9729,
		MipMap = 9987
	}
}
