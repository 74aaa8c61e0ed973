/*
 * Keeps spawned objects under one scene root. Initialize finds or creates the _Projectiles object.
 * Create instantiates a prefab, given by Resources path or by reference, at a position and parents
 * it there. Reset destroys every descendant. Initialize must run before Create or Reset, because
 * both read parentObject.
 */
using UnityEngine;

public class Projectiles : MonoBehaviour
{	
	public static GameObject parentObject;

	public static void Initialize()
	{
		parentObject = GameObject.Find("_Projectiles");
		
		if(parentObject == null)
			parentObject = new GameObject ("_Projectiles");
		
		Debug.Log ("[Projectiles] Available...");
	}
	
	public static GameObject Create(string aPathToObject, Vector3 aPosition)
	{
		GameObject prefab = Resources.Load (aPathToObject) as GameObject;
		GameObject instance = Instantiate (prefab);
		instance.transform.position = aPosition;
		instance.transform.parent = parentObject.transform;
		return instance;
	}
	
	public static GameObject Create(GameObject obj, Vector3 aPosition)
	{
		GameObject instance = Instantiate (obj);
		instance.transform.position = aPosition;
		instance.transform.parent = parentObject.transform;
		return instance;
	}

	public static void Reset(){
		Transform[] allChildren = parentObject.GetComponentsInChildren<Transform>(true);
		
		foreach (Transform child in allChildren){
			
			// GetComponentsInChildren includes the root's own Transform, so it is skipped to keep
			// the root alive.
			if(child == parentObject.transform)
				continue;
				
			Destroy(child.gameObject);
		}			
	}

}
