/*
 * An empty component: its constructor, Start and Update do nothing.
 */
using UnityEngine;

public class EffectDestruction : MonoBehaviour {

	public EffectDestruction()
	{
	}

	void Start () {
	
	}
		
	void Update () {
	
	}
}
