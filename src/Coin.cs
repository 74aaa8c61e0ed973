/*
 * Coin pickup: when an object tagged Player enters its trigger, it credits ten coins per unit of
 * count, plays the pickup sound and destroys itself.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{

    #region Unity Function
    void Start()
    {
        isCollected = false;
    }

    void OnEnable()
    {
        isCollected = false;
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player") && (!isCollected))
        {
            // With count 1, the run tally and the manager total each gain 10. isCollected blocks a
            // second payout from another trigger event before Destroy takes effect at the end of
            // the frame.
            GameManager.GetCoinThisPlay += count * 10;
            GameManager.Instance.UpdateCoin(count * 10);

            SoundManager.Instance.PlaySoundByType(GameSoundType.PickUpCoin);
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
    public int count = 1;
    #endregion

    #region Access Function
    #endregion

    #region General Function

    #endregion

    #region Common Function

    #endregion
}
