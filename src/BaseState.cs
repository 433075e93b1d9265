/*
 * Common base for UI state screens. Start restyles every child Text and Image, inactive ones
 * included, by tag with the shared font and palette colours. Update pops the state on Escape. The
 * virtual OnEnter and OnExit hooks give subclasses an entry timestamp and an exit animation, and
 * OnEnter must run for the Escape delay to count from entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class BaseState: MonoBehaviour {
	private const float TIME_BEFORE_BACK_IS_ENABLED = 0.5f;

	// Personalization
	private Font textFont;
	private Color textColor         = ColorPalette.foreground;
	private Color darkTextColor     = ColorPalette.background;
	private Color errorTextColor    = ColorPalette.danger;
	private Color emphasisTextColor = ColorPalette.emphasis;

	private Color imageColor           = ColorPalette.foreground;
	private Color emphasisImageColor   = ColorPalette.emphasis;
	private Color darkImageColor       = ColorPalette.background;
	private Color errorImageColor      = ColorPalette.danger;
	private Color successImageColor    = ColorPalette.success;

	// Private
	private float _lastEnteredAt;

	// Methods overrides
	void Start () {
		// Falls back to the shared TextStyle font when no font has been set.
		if (textFont == null)
			textFont = TextStyle.Instance.textFont;

		// All text
		foreach (var text in this.GetComponentsInChildren<Text> (true)) {
			text.font = textFont;

			// Untagged text keeps its own colour but still gets the font.
			if (text.gameObject.CompareTag ("DarkText"))
				text.color = darkTextColor;
			else if (text.gameObject.CompareTag ("LightText"))
				text.color = textColor;
			else if (text.gameObject.CompareTag ("ErrorText"))
				text.color = errorTextColor;
			else if (text.gameObject.CompareTag ("EmphasisText"))
				text.color = emphasisTextColor;
		}

		// All images
		foreach (var image in this.GetComponentsInChildren<Image> (true)) {
			if (image.gameObject.CompareTag("LightImage"))
				image.color = imageColor;

			if (image.gameObject.CompareTag("EmphasisImage"))
				image.color = emphasisImageColor;
			else if (image.gameObject.CompareTag("DarkImage"))
				image.color = darkImageColor;
			else if (image.gameObject.CompareTag("ErrorImage"))
				image.color = errorImageColor;
			else if (image.gameObject.CompareTag("SuccessImage"))
				image.color = successImageColor;
		}
	}

	void Update () {
		// Example: OnEnter at Time.time 10.0; Escape at 10.3 is ignored and Escape at 10.6 calls
		// Back. Before any OnEnter the stamp is 0, so Escape works once 0.5 s have passed since
		// startup.
		if (Input.GetKeyDown (KeyCode.Escape) && Time.time > _lastEnteredAt + TIME_BEFORE_BACK_IS_ENABLED) {	// Do not trigger other state than state backup
			Back ();
		}
	}

	// State methods
	public virtual void OnImmediateEnter () {
		// Intentionaly do not call base
	}

	public virtual YieldInstruction OnEnter () {
		_lastEnteredAt = Time.time;
		return null;
	}

	public virtual YieldInstruction OnExit () {
		// Needs an Animator with a "JumpOut" trigger on this object; the returned 0.15 s wait
		// covers the jump-out for whoever yields on it.
		GetComponent<Animator> ().SetTrigger ("JumpOut");
		return new WaitForSeconds (.15f);
	}

	// Common state methods
	public void MoveForeground () {
		// The last sibling index draws this screen above its siblings in the UI.
		transform.SetSiblingIndex (transform.parent.childCount - 1);
	}

	public virtual void Back () {
		StateManager.Instance.PopState ();
	}
}
