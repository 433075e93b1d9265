/*
 * Recolours the scene's background; it needs an Image on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils {
	public class Background: Singleton<Background> {
		public void SetColor (Color color) {
			GetComponent<Image> ().color = color;
		}
	}
}
