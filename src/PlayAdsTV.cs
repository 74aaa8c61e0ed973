/*
 * In-scene TV that shows a sprite for the current language and plays one of three animations every
 * 2 seconds after a 3-second delay. A click that hits a collider tagged AdsTV starts the bonus ad.
 */
using UnityEngine;

public class PlayAdsTV : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public Sprite spriteEN;
    public Sprite spriteZH;
    // Use this for initialization
    void Start () {
        InvokeRepeating("anim", 3f, 2f);
        if (Language.CurrentLanguage() == LanguageCode.ZH || Language.CurrentLanguage() == LanguageCode.ZH_CN)
        {
            spriteRenderer.sprite = spriteZH;
        }
        else
        {
            spriteRenderer.sprite = spriteEN;
        }
    }
	
	// Update is called once per frame
	void Update () {

        // The ray is cast from the main camera on button release. Any collider tagged AdsTV
        // counts, not only this object's own.
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.tag == "AdsTV")
                {
                    GameManager.Instance.PlayAdsToGetBouns();
                }
            }
        }
    }

    void anim()
    {
        // rand 0 to 3 plays tv (4 in 10), 4 to 5 plays tv2 (2 in 10), and 6 to 9 plays tv3 (4 in
        // 10).
        int rand = Random.Range(0, 10);
        if (rand < 4)
        {
            animator.Play("tv");
        }else if (rand < 6)
        {
            animator.Play("tv2");
        }
        else
        {
            animator.Play("tv3");
        }
        
    }
}
