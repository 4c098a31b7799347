using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cache in front of PlayerPrefs: SetInt writes both, GetInt reads the cache, else PlayerPrefs.
/// </summary>
public static class CachedPlayerPrefs {

	static Dictionary<string, int> m_IntCache = new Dictionary<string, int>();

	public static int GetInt( string key, int defaultValue ) {
		int value;
		if( m_IntCache.TryGetValue( key, out value ) ) {
			return value;
		}
		return PlayerPrefs.GetInt( key, defaultValue );
	}

	public static void SetInt( string key, int value ) {
		m_IntCache[key] = value;
		PlayerPrefs.SetInt( key, value );
	}
}
