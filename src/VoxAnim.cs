using UnityEngine; using System.Collections;
public class VoxAnim : MonoBehaviour {
	// Use this for initialization
    public AnimationCurve ac;
    public float animSpeed = 1;
    Vector3 myScale; float myTime = 0; public bool randomTime;
	void Start () 
    {
        myScale = transform.localScale;
        if (randomTime) { myTime = Random.value; }  //Randomize start point so objects don't animate together initially
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        myTime += Time.deltaTime; 
        // Only height follows the curve; x and z keep the scale read at Start.
        transform.localScale= new Vector3(myScale.x, myScale.y*ac.Evaluate(myTime * animSpeed), myScale.z);
	}
}
