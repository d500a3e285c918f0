/*
 * Finds the scene's ParentObject by a full FindObjectOfType search on every access, logging a
 * warning and returning null when there is none.
 */
using UnityEngine;

public class ParentObject : MonoBehaviour {
	public static ParentObject Find {
		get {
			ParentObject tempObject = FindObjectOfType(typeof(ParentObject)) as ParentObject;
			
			if(tempObject==null) CGLog.Warning("CANNOT FIND ParentObject");
			
			return tempObject;
		}
	}
}
