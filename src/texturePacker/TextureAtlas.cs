/*
 * Turns a text atlas description into pages, then into AtlasRegion objects that each carry a Unity
 * sprite. TextureAtlasData reads the file line by line. A blank line closes the current page, the
 * next line names a page image followed by header lines, and each later line names a region
 * followed by its value lines. The parsed regions are sorted by index and passed to load, which
 * pairs each page with a texture and builds one region and sprite each. The lookups then scan the
 * regions list by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using util;

namespace texturePacker
{
	public class TextureAtlas
	{
	
		/// <summary>
		/// Sorts by index from highest to lowest, with -1 treated as Int32.MaxValue so that those
		/// regions come first; indices 0, 1, -1 end up as -1, 1, 0. List.Sort is not stable, so
		/// regions sharing an index may swap places.
		/// </summary>
		public class RegionComparer : IComparer<Region>
		{
			public RegionComparer()
			{

			}
			
			public int Compare(Region region1, Region region2)
			{
				int i1 = region1.index;
				if (i1 == -1) i1 = System.Int32.MaxValue;
				int i2 = region2.index;
				if (i2 == -1) i2 = System.Int32.MaxValue;
				return i2 - i1;
			}
		}
		
		// data of texture atlas
		public class TextureAtlasData
		{
			/// <summary>
			/// Scratch buffer that readTuple overwrites on every call, so callers parse both parts
			/// before reading the next tuple line.
			/// </summary>
			public string[] tuple = new string[2];
	
			/// <summary>
			/// Any exception, including one from a malformed line, is logged and stops parsing,
			/// keeping the pages and complete regions read so far. Closing the reader also closes
			/// packFile.
			/// </summary>
			public TextureAtlasData(FileStream packFile, string imagesDir, bool flip)
			{
				pages = new List<Page>();
				regions = new List<Region>();
				List<Region> tmpRegions = new List<Region>();
	        
				StreamReader reader = new StreamReader(packFile);
				try
				{
					Page page = null;
					while (true)
					{
						string line = reader.ReadLine();
						UnityEngine.Vector2 unpackedXY, originalWH;
						// save page data
						if (line == null)
						{
							break;
						}
						// jump to next page
						else if (line.Trim().Length == 0)
						{
							page = null;
						}
						// add page
						else if (page == null)
						{
							// ignore this
							readValue(reader);
		
							// parse format
							Format format = Format.RGBA8888;
							// The page header is three lines after the image name: a skipped value
							// line, a tuple line whose parts go unused, and the repeat line below.
							// Format and filters stay fixed.
							readTuple(reader);
							
							// parse filter
							TextureFilter min = TextureFilter.Nearest;
							TextureFilter max = TextureFilter.Nearest;
							// The value x, y or xy sets Repeat on those axes; any other value
							// keeps Clamp on both.
							string direction = readValue(reader);
							UnityEngine.TextureWrapMode uWrap = UnityEngine.TextureWrapMode.Clamp;
							UnityEngine.TextureWrapMode vWrap = UnityEngine.TextureWrapMode.Clamp;
							if (direction.Equals("x"))
							{
								uWrap = UnityEngine.TextureWrapMode.Repeat;
							}
							else if (direction.Equals("y"))
							{
								vWrap = UnityEngine.TextureWrapMode.Repeat;
							}
							else if (direction.Equals("xy"))
							{
								uWrap = UnityEngine.TextureWrapMode.Repeat;
								vWrap = UnityEngine.TextureWrapMode.Repeat;
							}
							// The page is added only after its header parses. Page looks up its
							// image by imagesDir joined to the name line.
							pages.Add(page = new Page(imagesDir + "/" + line, true, format, min, max, uWrap, vWrap));
						}
						// parse regions
						else
						{
							// A region name is followed by six lines in fixed order: rotate,
							// position, size, original size, offset and index. Convert.ToBoolean
							// accepts only true or false, in any case.
							bool rotate = Convert.ToBoolean(readValue(reader));
                            readTuple(reader);
                            int x = int.Parse(tuple[0]);
                            int y = int.Parse(tuple[1]);
							readTuple(reader);
                            int width = int.Parse(tuple[0]);
                            int height = int.Parse(tuple[1]);
							
							// parse info
							Region region = new Region();
							region.page = page;
							region.left = x;
							region.top = y;
							region.width = width;
							region.height = height;
							region.name = line;
							region.rotate = rotate;

							// original size
							readTuple(reader);
							originalWH = new UnityEngine.Vector2(Int32.Parse(tuple[0]), Int32.Parse(tuple[1]));
                            // Converts to world units; at the default 100, an original size of 200
                            // by 100 pixels becomes 2 by 1.
                            region.originalWH.Set(originalWH.x / Global.pixelsToUnits, originalWH.y / Global.pixelsToUnits);

							// offset
							readTuple(reader);
							unpackedXY = new UnityEngine.Vector2(Int32.Parse(tuple[0]), Int32.Parse(tuple[1]));
                            region.offset.Set(unpackedXY.x / Global.pixelsToUnits, unpackedXY.y / Global.pixelsToUnits);

							// check Index
							region.index = Int32.Parse(readValue(reader));
							
							if (flip)
							{
								region.flip = true;
							}
							// Added only once all six lines have parsed, so a failure partway
							// through drops that region.
							tmpRegions.Add(region);
						}
					}
				}
				catch (System.Exception ex)
				{
					UnityEngine.Debug.Log(ex.StackTrace);
				}
				finally
				{
					reader.Close();
				}
				
				RegionComparer comparer = new RegionComparer();
				tmpRegions.Sort(comparer);
				for (int i = 0; i < tmpRegions.Count; ++i)
				{
					regions.Add(tmpRegions[i]);
				}
			}
			
			public IList<Page> pages
			{
				get;
				set;
			}
	
			public IList<Region> regions
			{
				get;
				set;
			}
	
			public void readTuple(StreamReader reader)
			{
				string line = reader.ReadLine(); // read line
				int colon = line.IndexOf(':');
				int comma = line.IndexOf(',');
				// Requires a colon with a comma somewhere after it, and a null line at end of file
				// fails in IndexOf instead. For "xy: 10, 20", tuple becomes 10 and 20.
				if (colon == -1 || comma == -1 || comma < colon + 1)
				{
					throw new System.IndexOutOfRangeException();
				}
				tuple[0] = line.Substring(colon + 1, comma - colon - 1).Trim();
				tuple[1] = line.Substring(comma + 1).Trim();
			}
			
			public string readValue(StreamReader reader)
			{
				string line = reader.ReadLine(); // read line
				int colon = line.IndexOf(':');
				if (colon == -1)
				{
					throw new System.IndexOutOfRangeException();
				}
				// Everything after the first colon, trimmed; any later colons stay in the value.
				return line.Substring(colon + 1).Trim();
			}

            public IList<Page> getPages()
            {
	            return pages;
            }

            public IList<Region> getRegions()
            {
	            return regions;
            }
		}

        public TextureAtlas()
        {
        }

        public TextureAtlas(string internalPackFile)
            : this(new FileStream(internalPackFile, FileMode.Open), System.IO.Path.GetDirectoryName(internalPackFile), false)
        {
        }

        public TextureAtlas(FileStream packFile, string imagesDir)
            : this(packFile, imagesDir, false)
        {
        }

        public TextureAtlas(FileStream packFile, string imagesDir, bool flip)
            : this(new TextureAtlasData(packFile, imagesDir, flip))
        {
        }

        public TextureAtlas(TextureAtlasData data)
        {
	        load(data);
        }

	    // page's texture map 
	    HashSet<UnityEngine.Texture2D> textures = new HashSet<UnityEngine.Texture2D>();
	    // collection's region images
	    public IList<AtlasRegion> regions = new List<AtlasRegion>();

	    /// <summary>
	    /// Every page texture is forced to Trilinear and Clamp, whatever repeat the page parsed.
	    /// Pages are keyed by instance, so a region whose page is not in data.pages makes the
	    /// lookup throw KeyNotFoundException.
	    /// </summary>
	    private void load(TextureAtlasData data)
        {
	        Dictionary<Page, UnityEngine.Texture2D> pageToTexture = new Dictionary<Page, UnityEngine.Texture2D>();
	        UnityEngine.Texture2D texture = null;
	        for (int i = 0; i < data.pages.Count; i++)
            {
		        Page page = data.pages[i];
		        // A page without a preset texture gets an empty 0 by 0 texture; the sprite below
		        // is cut from textureFile instead.
		        if (page.texture == null)
		        {
			        texture = new UnityEngine.Texture2D(0, 0);
		        }
		        else texture = page.texture;
		        texture.filterMode = UnityEngine.FilterMode.Trilinear;
				texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;
                this.textures.Add(texture);
		        pageToTexture.Add(page, texture);
	        }

	        AtlasRegion region = null;
	        for (int i = 0; i < data.regions.Count; i++)
            {
		        Region imageRegion = data.regions[i];
		        region = new AtlasRegion(pageToTexture[imageRegion.page], imageRegion.left, imageRegion.top, imageRegion.width, imageRegion.height);

		        region.index = imageRegion.index;
		        region.name = imageRegion.name;
		        region.offset = imageRegion.offset;
		        region.originalWH = imageRegion.originalWH;
		        region.rotate = imageRegion.rotate;
		        // Offset and original size must be copied before this, because flip recomputes the
		        // offset from them.
		        if (imageRegion.flip)
                {
			        region.flip(false, true);
		        }
                // Atlas rows count from the top and Unity's from the bottom: on a 1024-pixel page,
                // top 100 and height 50 give y 874.
                region.sprite = UnityEngine.Sprite.Create (imageRegion.page.textureFile, 
	                 new UnityEngine.Rect (imageRegion.left, imageRegion.page.textureFile.height - imageRegion.top - imageRegion.height , 
	                                       imageRegion.width, imageRegion.height), 
	                 new UnityEngine.Vector2(0.5f, 0.5f), Global.pixelsToUnits);
                regions.Add(region);
	        }
        }

        /// <summary>
        /// Pixel i maps to row x = i / w and column y = i - x*w, so with w 4, i 6 is row 1, column
        /// 2. Pixels within r of (cx, cy) keep source[i] and the others turn clear. source lines up
        /// with i only when sourceTex is w wide.
        /// </summary>
        private UnityEngine.Texture2D CalculateTexture(UnityEngine.Texture2D b, int h, int w, float r, float cx, float cy,
	       UnityEngine.Texture2D sourceTex)
        {
	        UnityEngine.Color[] source = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
	        for (int i = 0; i < h*w; i++)
	        {
                int x = UnityEngine.Mathf.FloorToInt(i / (float)w);
		        int y = UnityEngine.Mathf.FloorToInt(i - (x*w)); 
	        if ((r*r >= (y-cx)*(y-cx) + (x-cy) * (x-cy)) ) 
		        {
                    b.SetPixel(y, x, source[i]);
		        } else
		        {
                    b.SetPixel(y, x, UnityEngine.Color.clear);
		        }
	        }
            b.Resize(w, h);
	        b.Apply();
	        return b;
        }

        public AtlasRegion addRegion (string name, UnityEngine.Texture2D texture, int x, int y, int width, int height)
        {

	        textures.Add(texture);
	        AtlasRegion region = new AtlasRegion(texture, x, y, width, height);
	        region.name = name;
            UnityEngine.Vector2 originalWH = new UnityEngine.Vector2(width / Global.pixelsToUnits, height / Global.pixelsToUnits);
	        // Added regions get index -1 and go after the sorted ones, so a loaded region with the
	        // same name is found first.
	        region.index = -1;

			// store region
			regions.Add(region);
	        return region;
        }

        public AtlasRegion addRegion(string name, TextureRegion textureRegion)
        {
	        return addRegion(name, textureRegion.texture, textureRegion.getRegionX(), textureRegion.getRegionY(), textureRegion.getRegionWidth(), textureRegion.getRegionHeight());
        }

        
		public IList<AtlasRegion> getRegions() {
			return regions;
		}
	
		/// <summary>
		/// With the sort above, the first match for a name is its -1 region, or otherwise its
		/// highest index; null if none matches.
		/// </summary>
		public AtlasRegion findRegion(string name) {
			for (int i = 0; i < regions.Count; ++i) {
				if (regions[i].name.Equals(name))
                {
					return regions[i];
				}
			}
			return null;
		}
	
		public AtlasRegion findRegion(string name, int index) {
			for (int i = 0; i < regions.Count; ++i) {
				AtlasRegion region = regions[i];
				if (region.name.Equals(name) && region.index == index) return region;
			}
			return null;
		}
	
		/// <summary>
		/// Returns copies in reverse list order, turning the descending sort ascending: stored
		/// indices -1, 1, 0 come back as 0, 1, -1. No match gives an empty list.
		/// </summary>
		public IList<AtlasRegion> findRegions(string name) {
			List<AtlasRegion> matched = new List<AtlasRegion>();
			for (int i = 0; i < regions.Count; ++i)
			    if (regions[i].name.Equals(name))
				    matched.Add(new AtlasRegion(regions[i]));
			matched.Reverse();
			return matched;
		}
	}

	/// <summary>
	/// Settings for one atlas page; its image is fetched from the loader's textures by path, with
	/// backslashes turned into slashes.
	/// </summary>
	public class Page
    {
	    // loaded texture of the page
	    public UnityEngine.Texture2D textureFile;
	    // texture
		public UnityEngine.Texture2D texture;
		// use mip maps
		public bool useMipMaps;
		// Image Format
		public Format format;
		// minification filter
		public TextureFilter minFilter;
		// magnification filter
		public TextureFilter magFilter;
		// horisontal wrap mode
		public UnityEngine.TextureWrapMode uWrap;
		// vertical wrap mode
		public UnityEngine.TextureWrapMode vWrap;
	
		// **use DataLoader
		public Page(string path, bool useMipMaps, Format format, TextureFilter minFilter, TextureFilter magFilter, UnityEngine.TextureWrapMode uWrap, UnityEngine.TextureWrapMode vWrap)
	    {
			this.useMipMaps = useMipMaps;
			this.format = format;
			this.minFilter = minFilter;
			this.magFilter = magFilter;
			this.uWrap = uWrap;
			this.vWrap = vWrap;
            this.textureFile = loader.DataLoader.getInstance().textures[path.Replace("\\", "/")];
		}
    }		
	
	public class Region
    {
		public Page page;
		public int left;
		public int top;
		public int width;
		public int height;
		// index of Region 
		public int index;
		// name of Region ex: chicken_shine_600000
		public string name;
		// unpacked x, y, packed x, y 	
		public UnityEngine.Vector2 offset;
		// originai width, height 
		public UnityEngine.Vector2 originalWH;
		// packed width, height
		public UnityEngine.Vector2 packedWH;
		// check Rotate
		public bool rotate;
        // check flip
		public bool flip;
	}
	
	public class AtlasRegion : TextureRegion
    {
		// index of Region
		public int index;
		// name of Region ex: chicken_shine_600000
		public string name;
		// unpacked x, y, packed x, y 			
		public UnityEngine.Vector2 offset;
		// packed width, height
		public UnityEngine.Vector2 packedWH;
		// original width, height
		public UnityEngine.Vector2 originalWH;
		// check Rotate
		public bool rotate;

        public AtlasRegion(UnityEngine.Texture2D texture, int x, int y, int width, int height) 
        : base(texture, x, y, width, height)
        {
			this.packedWH = new UnityEngine.Vector2(width, height);
            // Leaves packedWH in world units, the same units as offset and originalWH: 64 by 32
            // pixels becomes 0.64 by 0.32 at the default scale.
            packedWH.Set(width / Global.pixelsToUnits, height / Global.pixelsToUnits);
		}
	
		public AtlasRegion(AtlasRegion region) {
			setRegion(region);
			index = region.index;
			name = region.name;
			offset = region.offset;
			packedWH = region.packedWH;
			originalWH = region.originalWH;
			rotate = region.rotate;
		}
        // flip x or y
		public override void flip(bool x, bool y) {
			// Mirrors the offset inside the original size on each flipped axis: original 2, offset
			// 0.2 and packed 1 give 2 - 0.2 - 1 = 0.8.
			base.flip(x, y);
			var ofsX = offset.x;
			var ofsY = offset.y;
			if (x) ofsX = originalWH.x - offset.x - packedWH.x;
			if (y) ofsY = originalWH.y - offset.y - packedWH.y;
			offset.Set(ofsX, ofsY);
		}
	}
}
