using UnityEngine;

/// <summary>
/// What the monster throws. Counts its scoring hits, so that each hit scores a higher combo.
/// </summary>
public class LaunchableScript : MonoBehaviour {

	public float m_DamageMult = 1.0f;
	int m_ScoreCombo = 0;

	// 1 on the first call, 2 on the next, and so on.
	public int GetScoreCombo() {
		return ++m_ScoreCombo;
	}
}
