using UnityEngine;

namespace Utils {
	/// <summary>
	/// One component of type T: Instance finds it in the scene, or creates an object to hold it.
	/// </summary>
	public class Singleton<T>: MonoBehaviour where T: MonoBehaviour {
		private static T _instance;

		public static T Instance {
			get {
				if (_instance == null)
					_instance = FindObjectOfType<T> ();
				if (_instance == null)
					_instance = new GameObject (typeof (T).Name).AddComponent<T> ();
				return _instance;
			}
		}

		protected void Awake () {
			if (_instance == null)
				_instance = this as T;
		}
	}
}
