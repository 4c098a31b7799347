/*
 * Switches the object's GUIText to m_AltFont when SetAltFont is called.
 */
using UnityEngine;

public class GUITextAltFontScript : MonoBehaviour {

	public Font m_AltFont;

	public void SetAltFont() {
		guiText.font = m_AltFont;
	}
}
