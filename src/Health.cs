/*
 * Health pickup that picks its size each time it is enabled and, when the Player touches its
 * trigger, heals the player by count and destroys itself.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public Mesh healthSmall;
    public Mesh healthBig;
    public MeshFilter meshFilter;

    #region Unity Function
    void Start()
    {
        isCollected = false;
    }

    void OnEnable()
    {
        isCollected = false;
     
        // Random.Range(0, 10) yields 0 to 9, so values 0 to 3 (4 in 10) give the big mesh and 50
        // health; otherwise the small mesh and 20. Either way this overrides the inspector value
        // of count.
        if(Random.Range(0,10)<4)
        {
            count = 50;
            meshFilter.mesh = healthBig;
        }
        else
        {
            meshFilter.mesh = healthSmall;
            count = 20;
        }
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // isCollected stops a repeat heal before Destroy completes at the end of the frame.
        if (other.tag.Equals("Player") && (!isCollected))
        {
            GameManager.Instance.mPlayer.AddBlood(count);
            SoundManager.Instance.PlaySoundByType(GameSoundType.PickUpHealth);
            isCollected = true;
            Destroy(this.gameObject);
        }
    }
    #endregion

    #region Property Function
    #endregion

    #region GameObject Reference 

    #endregion

    #region Fild Attribute
    bool isCollected;
    public int count = 10;
    #endregion

    #region Access Function
    #endregion

    #region General Function

    #endregion

    #region Common Function

    #endregion
}
