using UnityEngine;

/// <summary>
/// A score popup. Remembers the pair of objects whose collision it counts, so that repeated
/// contacts between them add into this popup.
/// </summary>
public class PointsScript : MonoBehaviour {

	public int m_Value = 0;
	Transform m_VictimA = null;
	Transform m_VictimB = null;

	public void SetCollisionVictims( Transform victimA, Transform victimB ) {
		m_VictimA = victimA;
		m_VictimB = victimB;
	}

	// True for the remembered pair in either order.
	public bool IsVictim( Transform victimA, Transform victimB ) {
		return (victimA == m_VictimA && victimB == m_VictimB) || (victimA == m_VictimB && victimB == m_VictimA);
	}
}
