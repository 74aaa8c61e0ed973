/*
 * River tile trigger: a Player entering it gets a water explosion at its position and is killed,
 * while a Monster or Civilian is handed back to the object pool.
 */
using UnityEngine;

public class PlaneRiver : MonoBehaviour
{
    public GameObject explosionWater;
    #region Unity Function
    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            Effects.Create(explosionWater, GameManager.Instance.GetPlayerCtrl().transform.position, true); // 产生一个爆炸。
            GameManager.Instance.GetPlayerCtrl().HurtToDie();
        }else if(other.tag.Equals("Monster") || other.tag.Equals("Civilian"))
        {
            // Monsters and civilians are deactivated through the pooler rather than destroyed, so
            // they can be handed out again.
            if (other.tag.Equals("Civilian"))
            {
                ObjectPooler.instance.DestroyGameObject(other.gameObject);
            }else
            {
                ObjectPooler.instance.DestroyGameObject(other.gameObject);
            }
        }
    }


    #endregion

    #region Property Function
    #endregion

    #region GameObject Reference 
    #endregion

    #region Fild Attribute
    #endregion

    #region Access Function
    #endregion

    #region General Function

    #endregion

    #region Common Function

    #endregion
}
