// Replacement of outside code (an event messenger that the level's scripts were written against),
// written from its callers only: listeners kept per event name, called in the order added.
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>( T arg );

static class MessengerListeners<D> where D : System.Delegate {
	static readonly Dictionary<string, List<D>> s_Listeners = new Dictionary<string, List<D>>();

	public static void Add( string eventType, D handler ) {
		if( !s_Listeners.TryGetValue( eventType, out List<D> list ) ) {
			s_Listeners[eventType] = list = new List<D>();
		}
		list.Add( handler );
	}

	public static void Remove( string eventType, D handler ) {
		if( s_Listeners.TryGetValue( eventType, out List<D> list ) ) {
			list.Remove( handler );
		}
	}

	/// <summary>A copy, so a listener may remove itself; empty for a name with no listener.</summary>
	public static D[] Of( string eventType ) {
		return s_Listeners.TryGetValue( eventType, out List<D> list ) ? list.ToArray() : new D[0];
	}
}

public static class Messenger {
	public static void AddListener( string eventType, Callback handler ) { MessengerListeners<Callback>.Add( eventType, handler ); }
	public static void RemoveListener( string eventType, Callback handler ) { MessengerListeners<Callback>.Remove( eventType, handler ); }
	public static void Broadcast( string eventType ) {
		foreach( Callback handler in MessengerListeners<Callback>.Of( eventType ) ) {
			handler();
		}
	}
}

public static class Messenger<T> {
	public static void AddListener( string eventType, Callback<T> handler ) { MessengerListeners<Callback<T>>.Add( eventType, handler ); }
	public static void RemoveListener( string eventType, Callback<T> handler ) { MessengerListeners<Callback<T>>.Remove( eventType, handler ); }
	public static void Broadcast( string eventType, T arg ) {
		foreach( Callback<T> handler in MessengerListeners<Callback<T>>.Of( eventType ) ) {
			handler( arg );
		}
	}
}
