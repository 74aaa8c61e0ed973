using UnityEngine;

public class Coin : MonoBehaviour
{

    #region Unity Function
    void Start()
    {
        isCollidered = false;
    }

    void OnEnable()
    {
        isCollidered = false;
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // The flag stops a second player collider from paying out again before Destroy takes
        // effect at the end of the frame.
        if (other.tag.Equals("Player") && (!isCollidered))
        {
            // Each count is worth 10, e.g. count 3 adds 30 to this run's total and to UpdateCoin.
            GameManager.GetCoinThisPlay += count * 10;
            GameManager.Instance.UpdateCoin(count * 10);

            SoundManager.Instance.PlaySoundByType(GameSoundType.PickUpCoin);
            isCollidered = true;
            Destroy(this.gameObject);
        }
    }
    #endregion

    #region Property Function
    #endregion

    #region GameObject Reference 

    #endregion

    #region Fild Attribute
    bool isCollidered;
    public int count = 1;
    #endregion

    #region Access Function
    #endregion

    #region General Function

    #endregion

    #region Common Function

    #endregion
}
