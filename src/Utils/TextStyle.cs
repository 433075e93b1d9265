using UnityEngine;

namespace Utils {
	/// <summary>
	/// The font that BaseState gives every text.
	/// </summary>
	public class TextStyle: Singleton<TextStyle> {
		public Font textFont;
	}
}
