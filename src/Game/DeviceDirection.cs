/*
 * Classifies the phone's orientation from the gyroscope as Down, Forward or Other and reports
 * changes. Update reclassifies every frame. With no gyroscope, or with the stored preference off,
 * the state is forced to Down; otherwise the angle between straight down and the rotated down
 * vector picks the state. SetState raises onStateChange only when the value really changes.
 */
using Utils;
using UnityEngine;

namespace Game {

	public class DeviceDirection: Singleton<DeviceDirection> {

		const string ACTIVE_KEY= "gyro_enabled";

		public enum State { Down, Forward, Other };
		public delegate void OnStateChange(State state);
		public OnStateChange onStateChange;

		// properties
		public Vector3 direction {
			get {
				return Attitude() * Vector3.down;
			}
		}

		public State state {
			get {
				return _state;
			}
		}

		public bool active {
			get {
				if (!_inited) {
					// The stored preference defaults to 1, so the gyroscope is on unless the
					// player has turned it off.
					Input.gyro.enabled= (PlayerPrefs.GetInt(ACTIVE_KEY, 1) == 1);
					_inited= true;
				}
				return Input.gyro.enabled;
			}
			set {
				Input.gyro.enabled= value;
				PlayerPrefs.SetInt(ACTIVE_KEY, (Input.gyro.enabled ? 1 : 0));
				PlayerPrefs.Save();
			}
		}

		// supported or not
		private bool? _supported;
		private bool _inited;
		/// <summary>
		/// Starts as Down, the enum's default value, so a device that is down from the first frame
		/// never raises onStateChange.
		/// </summary>
		private State _state;

		// tuning parameters
		readonly Vector3 _down = Vector3.down;

		// downwards dead zone
		const float _downDeadZone = 40f;

		// heading in sky
		const float _forwardAngle = 90f;
		const float _forwardDeadZone = 36f;

		// rotation offset
		Quaternion _offset= Quaternion.Euler(90f, 0, 0);

		private void Start() {
			Input.gyro.updateInterval= 0.0005f;
			Input.compensateSensors= false;

			// if not supported, be down by default
			if (!Supported()) {
				Debug.LogWarning("Device does not have a gyroscope");
				_state= State.Down;
			}
		}

		private void Update() {
			if (!Supported() || !active || AimingDown()) {
				SetState(State.Down);
			} else if (AimingForward()) {
				SetState(State.Forward);
			} else {
				SetState(State.Other);
			}
		}

		private void SetState(State state) {
			if (state == _state) {
				return;
			}
			
			Debug.Log("Device direction changed to " + state);
			_state= state;

			if (onStateChange != null) {
				onStateChange(_state);
			}
		}

		private Quaternion Attitude() {
			return _offset * Input.gyro.attitude;
		}

		private bool AimingDown() {
			return Mathf.Abs(Vector3.Angle(_down, direction)) < _downDeadZone;
		}

		private bool AimingForward () {
			// Forward spans 54 to 126 degrees from down. For example, a phone at 60 degrees is
			// Forward, while 40 to 54 degrees, or anything over 126, is Other.
			float angle= Mathf.Abs(Vector3.Angle(_down, direction));
			return angle >= _forwardAngle - _forwardDeadZone && angle <= _forwardAngle + _forwardDeadZone;
		}

		public bool Supported() {
			if (_supported == null) {
				// Probes support by switching the gyroscope on, reading back whether it stayed on,
				// then restoring the previous setting; the result is cached after the first call.
				bool value= Input.gyro.enabled;
				Input.gyro.enabled= true;
				_supported= Input.gyro.enabled;
				Input.gyro.enabled= value;
			}
			return _supported.Value;
		}

		/// <summary>
		/// Signed offset from the forward angle: a phone pointing 60 degrees from down gives -30.
		/// </summary>
		public float AngleRespectForward() {
			return Vector3.Angle(_down, direction) - _forwardAngle;
		}
	}
}
