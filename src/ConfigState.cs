/*
 * Settings screen that toggles the device direction sensor. It keeps the on and off icons in step
 * with the sensor's active flag, refreshing them on entry and on each toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

public class ConfigState : BaseState {
	public static ConfigState Instance;

	public GameObject sensorOnIcon;
	public GameObject sensorOffIcon;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public override YieldInstruction OnEnter () {
		ShowSensor ();
		return base.OnEnter ();
	}

	public void ToggleSensor () {
		DeviceDirection.Instance.active = !DeviceDirection.Instance.active;
		ShowSensor ();
	}

	private void ShowSensor () {
		sensorOnIcon.SetActive (DeviceDirection.Instance.active);
		sensorOffIcon.SetActive (!DeviceDirection.Instance.active);
	}
}
