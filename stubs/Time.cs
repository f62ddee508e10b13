// Stand-in for Unity's Time (host engine); not Unity's code.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Every step of the stand-in's loop lasts 0.02 s.</summary>
		public static float deltaTime { get { return 0.02f; } }

		/// <summary>Game time: the steps run so far times 0.02 s.</summary>
		public static float time { get { return (float)(UnityHost.stepCount * 0.02); } }
	}
}
