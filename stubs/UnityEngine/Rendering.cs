// Part of the Unity engine stand-in: renderers, sprites, textures, materials, shaders, meshes and
// particle systems. Nothing is drawn: they keep their values; a texture keeps its image bytes and
// its pixels, and encodes them as PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		/// <summary>
		/// The first read makes a new material with a Sprites/Default shader and keeps it; Unity
		/// instead gives a copy of the renderer's shared material.
		/// </summary>
		public Material material { get => m_Material ??= new Material(Shader.Find("Sprites/Default")); set => m_Material = value; }

		/// <summary>World bounds; a plain renderer is a point at the object's position.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	/// <summary>
	/// Its bounds are the zero-size box at the object's position from Renderer, not the mesh's box
	/// as in Unity.
	/// </summary>
	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		/// <summary>The sprite's box, scaled and placed by the transform (rotation left out).</summary>
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 s = transform.lossyScale;
				Bounds local = sprite.bounds;
				return new Bounds(transform.TransformPoint(local.center),
					Vector3.Scale(local.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
			}
		}
	}

	public class Sprite : Object
	{
		internal Sprite() : this(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f), 100f) { }

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
			this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			this.pixelsPerUnit = pixelsPerUnit;
		}

		/// <summary>pivot is normalized (0..1 of the rect).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite(texture, rect, pivot, pixelsPerUnit) { name = texture != null ? texture.name : "" };

		public Texture2D texture { get; }
		public Rect rect { get; }
		/// <summary>In pixels from the rect's bottom left corner.</summary>
		public Vector2 pivot { get; }
		public float pixelsPerUnit { get; }

		/// <summary>The sprite's box in its own units, around the pivot.</summary>
		public Bounds bounds => new Bounds(
			new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] image;
		Color[] pixels;

		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// format and mipmap are ignored, so no format or mip levels are kept, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Keeps the image bytes; the size comes from a PNG or JPEG header (else 8x8, as the
		/// engine's "bad image" texture). The pixels start blank.</summary>
		public bool LoadImage(byte[] data)
		{
			image = data;
			pixels = null;
			if (ImageSize(data, out int w, out int h)) { width = w; height = h; return true; }
			width = height = 8;
			return false;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			// JPEG: walk the segments to a start-of-frame marker.
			for (int i = 2; d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length && d[i] == 0xFF; i += 2 + (d[i + 2] << 8 | d[i + 3]))
			{
				byte m = d[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return true;
				}
			}
			return false;
		}

		Color[] Pixels => pixels ??= new Color[Math.Max(0, width * height)];

		/// <summary>
		/// A coordinate outside the texture gives Color.clear here; Unity clamps or repeats it by
		/// wrapMode instead.
		/// </summary>
		public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? Pixels[y * width + x] : Color.clear;

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Pixels[y * width + x] = color;
			image = null;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}

		/// <summary>New size; the pixels start blank again.</summary>
		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = null;
			image = null;
			return true;
		}

		/// <summary>Reads from the active render target; nothing is drawn here, so it reads black.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
		}

		/// <summary>
		/// Empty: Unity uploads the changed pixels here, but in this stub a SetPixel is seen at
		/// once by GetPixel and EncodeToPNG, with or without Apply.
		/// </summary>
		public void Apply(bool updateMipmaps = true) { }

		/// <summary>The loaded image bytes when the pixels were not changed, else the pixels as PNG.</summary>
		public byte[] EncodeToPNG()
		{
			// Only loaded PNG bytes come back as they were; a loaded JPEG has blank pixels here,
			// so it is written as a fully clear PNG of its size, whereas Unity encodes the decoded
			// image.
			if (image != null && ImageSize(image, out _, out _) && image[0] == 0x89) return image;
			return Png.Encode(width, height, Pixels);
		}
	}

	/// <summary>A plain PNG writer (RGBA, 8 bits, no filtering).</summary>
	static class Png
	{
		static readonly uint[] crcTable = new uint[256];

		static Png()
		{
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				crcTable[n] = c;
			}
		}

		internal static byte[] Encode(int width, int height, Color[] pixels)
		{
			var data = new MemoryStream();
			using (var z = new ZLibStream(data, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
					}
				}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var header = new MemoryStream();
			WriteInt(header, width);
			WriteInt(header, height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(Stream s, int v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] body)
		{
			WriteInt(s, body.Length);
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(head, 0, 4);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in head) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			foreach (byte b in body) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			WriteInt(s, (int)~crc);
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture() : this(2, 2, 0) { }
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public static RenderTexture active { get; set; }
	}

	public class Material : Object
	{
		internal Material() : this(Shader.Find("Sprites/Default")) { }
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Shader : Object
	{
		internal Shader() { }
		/// <summary>
		/// Any name gives a new Shader here, never null and never the same object twice; Unity
		/// returns null for a shader it doesn't know.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>Each vertex gets the normalized sum of its triangles' normals.</summary>
		public void RecalculateNormals()
		{
			var sum = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 n = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				sum[a] += n; sum[b] += n; sum[c] += n;
			}
			for (int i = 0; i < sum.Length; i++) if (sum[i].magnitude > 0f) sum[i] /= sum[i].magnitude;
			normals = sum;
		}
	}

	/// <summary>Keeps its settings and whether it plays.</summary>
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Only sets the flag: no particles are made, and isPlaying stays true until Stop even when
		/// loop is false and the duration has passed, while Unity stops such a system by itself.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}
