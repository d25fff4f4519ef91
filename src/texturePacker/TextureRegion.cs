namespace texturePacker
{
	/// <summary>
	/// A rectangle of a texture in pixels, measured from the texture's top-left corner as in the
	/// pack file, with the sprite that draws it. Flipping mirrors the drawing, not the rectangle:
	/// the region's position and size stay the same.
	/// </summary>
	public class TextureRegion
	{
		public UnityEngine.Texture2D texture;
		public UnityEngine.Sprite sprite;

		protected int regionX;
		protected int regionY;
		protected int regionWidth;
		protected int regionHeight;
		protected bool flipX;
		protected bool flipY;

		public TextureRegion()
		{
		}

		public TextureRegion(UnityEngine.Texture2D texture, int x, int y, int width, int height)
		{
			this.texture = texture;
			regionX = x;
			regionY = y;
			regionWidth = width;
			regionHeight = height;
		}

		/// <summary>
		/// Takes over texture, rectangle, flip state and sprite of region.
		/// </summary>
		public void setRegion(TextureRegion region)
		{
			texture = region.texture;
			sprite = region.sprite;
			regionX = region.regionX;
			regionY = region.regionY;
			regionWidth = region.regionWidth;
			regionHeight = region.regionHeight;
			flipX = region.flipX;
			flipY = region.flipY;
		}

		public int getRegionX()
		{
			return regionX;
		}

		public int getRegionY()
		{
			return regionY;
		}

		public int getRegionWidth()
		{
			return regionWidth;
		}

		public int getRegionHeight()
		{
			return regionHeight;
		}

		/// <summary>
		/// Turns the mirroring on each given axis over; flipping twice restores the region.
		/// </summary>
		public virtual void flip(bool x, bool y)
		{
			if (x)
			{
				flipX = !flipX;
			}
			if (y)
			{
				flipY = !flipY;
			}
		}
	}
}
