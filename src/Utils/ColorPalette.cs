/*
 * Fixed RGB colours with components from 0 to 1 and full alpha; match buttons use foreground.
 */
using UnityEngine;

namespace Utils {
	public static class ColorPalette {
		public static readonly Color foreground = new Color (0.95f, 0.91f, 0.84f);
		public static readonly Color background = new Color (0.17f, 0.15f, 0.14f);
		public static readonly Color danger     = new Color (0.85f, 0.33f, 0.31f);
		public static readonly Color emphasis   = new Color (0.94f, 0.68f, 0.31f);
		public static readonly Color success    = new Color (0.36f, 0.72f, 0.36f);
	}
}
