/*
 * Routes events by type to listeners through one shared singleton. AddListener registers a
 * listener under an EVENT_TYPE, and SendEvent calls DispatchEvent on each listener for that type.
 * The RemoveListener overloads drop one listener, every listener of a type, or all of them. Every
 * call that takes a type ignores EVENT_TYPE.NONE.
 */
using System.Collections.Generic;
using biscuit.Utils;


namespace Y3.Scene {
	public abstract class EventBase{
		protected EventBase(){}
	}
	
	public class EventManager : Singleton<EventManager> {
		private Dictionary<EVENT_TYPE, List<IEventListener>> listeners = new Dictionary<EVENT_TYPE, List<IEventListener>> ();
		
		public void SendEvent(EVENT_TYPE type, EventBase arg){
			if(InvalidEvent(type)) return;
			
			List<IEventListener> list;
			if(!listeners.TryGetValue(type, out list)) return;
			
			// Called in the order added. Changing this type's list from inside a handler takes effect
			// from the next send, since a copy of the list is enumerated.
			foreach(var l in list.ToArray()){
				l.DispatchEvent (arg);
			}
		}
		
		public void AddListener(EVENT_TYPE type, IEventListener listener){
			if(InvalidEvent(type)) return;
			
			List<IEventListener> list = null;
			if(!listeners.TryGetValue(type, out list)){
				list = new List<IEventListener>();
				listeners.Add (type, list);
			}
			// The same instance is never added twice for a type, so it is called once per send.
			if(listeners[type].Find((l) => l == listener) == null){
				listeners[type].Add (listener);
			}
		}
		
		public void RemoveListener(){
			listeners.Clear();	
		}
		
		public void RemoveListener(EVENT_TYPE type){
			if(InvalidEvent(type)) return;
			
			List<IEventListener> list;
			if(!listeners.TryGetValue(type, out list)) return;
			
			// Empties the list but keeps its key, so a later AddListener reuses the same list.
			list.Clear();
		}
		
		public void RemoveListener(EVENT_TYPE type, IEventListener listener){
			if(InvalidEvent(type)) return;
			
			List<IEventListener> list;
			if(!listeners.TryGetValue(type, out list)) return;
			
			// Removes the listener from this type only. Its registrations under other types
			// remain.
			list.RemoveAll ((l) => l == listener);
		}
		
		bool InvalidEvent(EVENT_TYPE type){
			return (type == EVENT_TYPE.NONE);
		}
	}
}
