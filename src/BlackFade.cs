using UnityEngine;

public class BlackFade : MonoBehaviour
{
    public SpriteRenderer spiteBg;
    public Sprite spiteBgEN;
    public Sprite spiteBgCN;
    //rate at which to fade
    private float fadeRate = 5.0f;
    //used to change smoothly from 1 to 0 or 0 to 1.
    private float alphaTarget = 0.0f;
    //current opaqueness
    private float Alpha = 0.0f;
    //A boolean to know when to fade
    private bool fade = false;

    // Use this for initialization
    void Start()
    {
        if (Language.CurrentLanguage() == LanguageCode.ZH || Language.CurrentLanguage() == LanguageCode.ZH_CN)
        {
            spiteBg.sprite = spiteBgCN;
        }
        else
        {
            spiteBg.sprite = spiteBgEN;
        }

        // The object survives scene loads, so the loading image can be faded out in the next
        // scene.
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {

    }

    public void ShowLoading()
    {
        spiteBg.gameObject.SetActive(true);
        if (Language.CurrentLanguage() == LanguageCode.ZH || Language.CurrentLanguage() == LanguageCode.ZH_CN)
        {
            spiteBg.sprite = spiteBgCN;
        }
        else
        {
            spiteBg.sprite = spiteBgEN;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (fade)
        {
            //get current opaqueness
            Alpha = spiteBg.color.a;
            //Produce a smooth fade out and fade in,instead of being blocked share,from great to small.
            Alpha = Mathf.Lerp(Alpha, alphaTarget, fadeRate * Time.deltaTime);
            spiteBg.color = new Color(1, 1, 1, Alpha);
        }
        // This check also runs when no fade is active. Alpha starts at 0, so the first Update
        // already hides the sprite. Each hide resets it to opaque white, ready for the next
        // ShowLoading.
        if (Mathf.Abs(0.0f - Alpha) < 0.1f)
        {
            spiteBg.color = Color.white;
            Alpha = 1.0f;
            alphaTarget = 1.0f;
            fade = false;
            spiteBg.gameObject.SetActive(false);
        }
    }

    public void Fade()
    {
        fade = true;
        alphaTarget = 0.0f;
    }
}
