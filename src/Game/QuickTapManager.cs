/*
 * Times a reaction. SetEnabled(true) stamps the start time, and the next click reports the elapsed
 * seconds through onResolve and disables the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Game {
	public class QuickTapManager: Utils.Singleton<QuickTapManager>  {
		public delegate void OnEnable ();
		public delegate void OnResolve (float time);

		public OnResolve onResolve;
		public OnEnable onEnable;

		private bool _enabled;
		private float _startTime;

		void Update () {
			if (!_enabled) return;

			if (Input.GetMouseButtonDown (0)) {
				// Example: enabled at 12.0 and clicked at 12.35, so onResolve gets 0.35.
				float time = Time.time - _startTime;
				if (onResolve != null)
					onResolve (time);

				SetEnabled (false);
			}
		}

		public void SetEnabled (bool value) {
			_enabled = value;

			if (_enabled) {
				_startTime = Time.time;
				if (onEnable != null)
					onEnable ();
			}
		}
	}
}
