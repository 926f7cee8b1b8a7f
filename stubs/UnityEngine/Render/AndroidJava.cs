// Stand-in for UnityEngine (Unity engine): Android Java bridge, reached only on the Android branch; calls return defaults.
namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : System.IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
