// Stand-in for UnityEngine.SceneManagement (Unity engine): scene loading; the host fills each scene (EngineHost.SceneBuilder).
using System;

namespace UnityEngine
{
	public enum RuntimeInitializeLoadType { BeforeSceneLoad }

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
		public RuntimeInitializeLoadType loadType { get; private set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public struct Scene
	{
		internal string _name;
		public string name { get { return _name; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { _name = EngineHost.activeScene }; }

		// Both load at the end of the frame; the async one reports 0.9 until activation is allowed.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			EngineHost.loads.Add(new AsyncOperation { _scene = sceneName, _mode = mode, _sync = true });
		}
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation { _scene = sceneName, _mode = mode };
			EngineHost.loads.Add(op);
			return op;
		}
	}
}
