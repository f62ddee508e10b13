// Stand-in for Unity's UnityEngine.SceneManagement (host engine); not Unity's code.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;
		readonly int index;

		internal Scene(string name, int buildIndex)
		{
			sceneName = name;
			index = buildIndex;
		}

		public string name { get { return sceneName; } }
		public int buildIndex { get { return index; } }
	}

	public static class SceneManager
	{
		/// <summary>The scene is cleared and the registered one built at the end of the step.</summary>
		public static void LoadScene(int sceneBuildIndex) { UnityHost.RequestScene(sceneBuildIndex); }

		public static void LoadScene(string sceneName) { UnityHost.RequestScene(sceneName); }

		public static Scene GetActiveScene() { return UnityHost.activeScene; }
	}
}
