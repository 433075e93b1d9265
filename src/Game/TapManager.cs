/*
 * Forwards each left click or touch to onTap, but only while enabled, which PlayManager sets for
 * each step.
 */
using UnityEngine;

namespace Game {
	public class TapManager: Utils.Singleton<TapManager> {
		// Callbacks
		public delegate void OnTap ();

		// Events
		public OnTap onTap;

		// Private
		private bool _tapEnabled;

		void Update () {
			if (!_tapEnabled)
				return;

			// On click
			if (Input.GetMouseButtonDown (0) && onTap != null)
				onTap ();
		}

		public void SetEnabled (bool value) {	
			_tapEnabled = value;
		}
	}
}
