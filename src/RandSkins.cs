using UnityEngine;

public class RandSkins : MonoBehaviour {

	public GameObject[] meshes;

	// Use this for initialization
	void Start () {
		// The int overload excludes the max, so exactly one mesh stays active. An empty array does
		// nothing.
		int skinIndex = Random.Range (0, meshes.Length);
		for (int i = 0; i < meshes.Length; ++i) {
			meshes[i].SetActive(false);
			if (i == skinIndex) {
				meshes[i].SetActive(true);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
