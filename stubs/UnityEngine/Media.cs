// Stand-in for Unity's rendering holders (Camera, Light, RenderSettings, Shader, Material, Renderer, SkinnedMeshRenderer, SpriteRenderer, Sprite, Texture, Texture2D, RenderTexture, CanvasGroup): values kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] RenderTexture m_TargetTexture;
		[SerializeField] float m_FieldOfView = 60f;

		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
		/// <summary>
		/// Always Screen.width / Screen.height and read-only, whereas Unity lets aspect be set and
		/// bases it on the camera's own viewport or target texture.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// The body is empty, so targetTexture keeps whatever it held; in Unity this draws the
		/// camera's view into its target.
		/// </summary>
		public void Render() { }

		// Plain perspective projection: x, y in 0..1 across the view, z the depth along the camera's forward.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
			return new Vector3(0.5f + 0.5f * p.x / (p.z * tan * aspect), 0.5f + 0.5f * p.y / (p.z * tan), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float tan = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
			float z = position.z;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * z * tan * aspect, (position.y - 0.5f) * 2f * z * tan, z);
			return transform.position + transform.rotation * p;
		}
	}

	public class Light : Behaviour
	{
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader in this stub, unlike Unity, which returns null for a shader
		/// it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	// Named values, as a shader's properties.
	public class Material : Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (var kv in source._values) _values[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }

		T Get<T>(string name) { object v; return _values.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		public void SetColor(string name, Color value) { _values[name] = value; }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInt(string name, int value) { _values[name] = value; }
		public void SetTexture(string name, Texture value) { _values[name] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_ReceiveShadows = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool _instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
		}

		// The first read gives this renderer its own copies of the materials.
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++)
					{
						if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
					}
					_instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; _instanced = true; }
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
		}
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}

	public class Texture2D : Texture
	{
		readonly int _channels;
		readonly byte[] _pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			_channels = textureFormat == TextureFormat.RGB24 ? 3 : 4;
			_pixels = new byte[width * height * _channels];
		}

		public TextureFormat format { get; private set; }

		// Nothing is rendered: the pixels read are black and opaque.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// Only the width and height of source are used, so its x and y are ignored; in Unity
			// they pick the region read from the active render target.
			int w = (int)source.width, h = (int)source.height;
			for (int y = Math.Max(destY, 0); y < Math.Min(destY + h, height); y++)
			{
				for (int x = Math.Max(destX, 0); x < Math.Min(destX + w, width); x++)
				{
					int i = (y * width + x) * _channels;
					_pixels[i] = _pixels[i + 1] = _pixels[i + 2] = 0;
					if (_channels == 4) _pixels[i + 3] = 255;
				}
			}
		}

		/// <summary>
		/// Does nothing here; in Unity it uploads the pixel changes to the GPU, while this stub's
		/// EncodeToPNG reads _pixels directly.
		/// </summary>
		public void Apply() { }

		// A PNG file of the pixels (8-bit RGB or RGBA, no filtering).
		public byte[] EncodeToPNG()
		{
			var raw = new System.IO.MemoryStream();
			int stride = width * _channels;
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(_pixels, y * stride, stride);
			}
			var packed = new System.IO.MemoryStream();
			using (var z = new System.IO.Compression.ZLibStream(packed, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				raw.Position = 0;
				raw.CopyTo(z);
			}

			var png = new System.IO.MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, (uint)width);
			WriteBigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(_channels == 3 ? 2 : 6);
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static void WriteChunk(System.IO.Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
			crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc32(byte[] data, int offset, int count, uint crc)
		{
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
	}
}
