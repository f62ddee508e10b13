// Stand-in for Unity's renderers, materials, textures, Camera, Light, Screen, QualitySettings and
// Cursor (host engine); not Unity's code. Nothing is drawn: each holds its values, and
// Camera.WorldToScreenPoint is a plain pinhole projection onto the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>The shader of that name (one per name).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		// The renderer this material is the own copy of (null for a shared material).
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			name = source.name;
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;

		/// <summary>The materials as given, which other renderers may share.</summary>
		public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = (Material[])value.Clone(); } }

		/// <summary>
		/// This renderer's own copies of its materials, made on first use as Unity does, so
		/// changing them changes no other renderer (a copy of this renderer gets copies of its own).
		/// </summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					if (m_Materials[i] != null && m_Materials[i].owner != this)
					{
						Material own = new Material(m_Materials[i]);
						own.name = m_Materials[i].name + " (Instance)";
						own.owner = this;
						m_Materials[i] = own;
					}
				}
				return m_Materials;
			}
		}

		public Material material { get { return m_Materials.Length > 0 ? materials[0] : null; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>depth is the depth buffer's bits, which nothing here uses.</summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get; set; } = 60f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		/// <summary>
		/// Screen pixels (origin bottom left) of a world point seen through a pinhole at the camera
		/// looking along its forward; z is the depth in front of the camera in world units.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(Screen.width * 0.5f + focal * p.x / p.z, Screen.height * 0.5f + focal * p.y / p.z, p.z);
		}
	}

	public enum LightShadows
	{
		None, Hard, Soft
	}

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		/// <summary>Screen, cursor and quality settings back to their start values (UnityHost.Reset).</summary>
		internal static void Reset()
		{
			SetResolution(1920, 1080, true);
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			QualitySettings.vSyncCount = 1;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum CursorLockMode
	{
		None, Locked, Confined
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}
