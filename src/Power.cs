/*
 * Power pickup that shows a random mesh from powerMeshs and, when the Player enters its trigger,
 * adds eight power per unit of count, plays the pickup sound and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Power : MonoBehaviour
{
    public MeshFilter meshFilter;
    public List<Mesh> powerMeshs;

    #region Unity Function
    void Start()
    {
        isCollected = false;
        // The mesh is picked only in Start, not OnEnable, so a reactivated instance keeps its
        // first mesh. An empty list leaves the assigned mesh unchanged.
        if (powerMeshs.Count>0)
        {
            meshFilter.mesh = powerMeshs[Random.Range(0, powerMeshs.Count)];
        }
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
            GameManager.Instance.mPlayer.AddPower(count*8);

            SoundManager.Instance.PlaySoundByType(GameSoundType.PickUpPower);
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
