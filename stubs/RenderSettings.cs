// Stand-in for Unity's RenderSettings (host engine); not Unity's code. It holds the scene's fog
// values; nothing is drawn.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
	}
}
