/*
 * Each frame sets the colour of the object's GUIText material to m_Color.
 */
using UnityEngine;

public class TextColorScript : MonoBehaviour {

	public Color m_Color = Color.white;

	void Update () {
		guiText.material.color = m_Color;
	}
}
