using System.Collections.Generic;

/// <summary>
/// Keeps released objects of T for reuse. Instantiate hands out a released one when there is one,
/// otherwise a new one. The releaser empties an object before it gives it back.
/// </summary>
public class Pool<T> where T : new()
{
	private static Stack<T> freeObjects = new Stack<T>();
	
	public static T Instantiate() {
		if(freeObjects.Count > 0) {
			return freeObjects.Pop();
		}
		return new T();
	}
	
	public static void Release(T _object) {
		if(_object == null || freeObjects.Contains(_object)) {
			return;
		}
		freeObjects.Push(_object);
	}
}
