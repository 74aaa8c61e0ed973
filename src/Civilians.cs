using UnityEngine;

/// <summary>
/// Brings civilians out of the object pool and keeps them under one parent, like Effects and
/// Projectiles.
/// </summary>
public class Civilians : MonoBehaviour
{
	public static GameObject parentObject;

	public static void Initialize()
	{
		// An existing _Civilians object is reused; every Create call needs this run first.
		parentObject = GameObject.Find("_Civilians");

		if (parentObject == null)
			parentObject = new GameObject("_Civilians");

		Debug.Log("[Civilians] Available...");
	}

	/// <summary>
	/// Takes a civilian from the pool named after the prefab and places it at aPosition.
	/// </summary>
	public static GameObject Create(GameObject prefab, Vector3 aPosition)
	{
		// The pose is set before the object is enabled, so OnEnable already sees it.
		GameObject lObject = ObjectPooler.instance.GetPooledGameObject(prefab.name, aPosition, Quaternion.identity);
		lObject.transform.parent = parentObject.transform;
		return lObject;
	}
}
