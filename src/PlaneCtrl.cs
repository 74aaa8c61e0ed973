/*
 * Ground tile: on enable it picks the building list for the current game style, reactivates its
 * destructible children and, after short delays, adds a pooled building and sometimes mines. Each
 * frame it returns itself and its building to the pool once it is more than 1.5 tile sizes from
 * the player on x or z.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlaneCtrl : MonoBehaviour
{
    float size;
    List<GameObject> mBuildingItem;
    public List<GameObject> mBuildingItemDesert, mBuildingItemGrass, mBuildingItemDark, mBuildingItemDebug;
    public List<GameObject> mMineItem;

    GameObject buildingObj;

    #region Unity Function
    void OnEnable()
    {
        // Without a PlaneManager there is no tile size, so setup is skipped entirely.
        if (PlaneManager.pm == null)
        {
            return;
        }

        size = PlaneManager.pm.size;

        switch (GameManager.Instance.mGameStyle)
        {
            case GameStyle.StyleDesert:
                mBuildingItem = mBuildingItemDesert;
                break;
            case GameStyle.StyleGrass:
                mBuildingItem = mBuildingItemGrass;
                break;
            case GameStyle.StyleDark:
                mBuildingItem =mBuildingItemDark;
                break;
            case GameStyle.StyleDebug:
                mBuildingItem =mBuildingItemDebug;
                break;
            default:
                break;
        }

        // The true argument includes inactive children, so destructibles knocked out during a
        // previous use come back.
        Destructible[] destructibles = this.transform.GetComponentsInChildren<Destructible>(true);
        for (int i = 0; i < destructibles.Length; i++)
        {
            destructibles[i].gameObject.SetActive(true);
        }

        StartCoroutine(InitBuildItem());
    }

    IEnumerator InitBuildItem()
    {
        yield return new WaitForSeconds(0.05f);

        // An exclusive int max keeps rand a valid index; an empty list gives 0 and is skipped.
        int rand = Random.Range(0, mBuildingItem.Count);
        if (mBuildingItem.Count > 0)
        {
            buildingObj = ObjectPooler.instance.GetPooledGameObject(mBuildingItem[rand].name);
            buildingObj.transform.parent = this.transform;
            buildingObj.transform.localPosition = Vector3.zero;
        }

        yield return new WaitForSeconds(0.05f);

        // Only while the game runs: 8 in 10 tiles get a mine at local z 15 on x 1 or -1, and 8 in
        // 10 of those get a second at z -15, so about 64 in 100 get two.
        if(GameManager.Instance.mGameState == GameState.GameRun && Random.Range(0, 10) < 8)
        {
            if (mMineItem.Count > 0)
            {
                GameObject mineObj = ObjectPooler.instance.GetPooledGameObject(mMineItem[Random.Range(0, mMineItem.Count)].name);
                mineObj.transform.parent = this.transform;
                mineObj.transform.localPosition =new Vector3(Random.Range(0, 2) > 0 ? 1 : -1,0,15);
                mineObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

                if(Random.Range(0, 10) < 8)
                {
                    mineObj = ObjectPooler.instance.GetPooledGameObject(mMineItem[Random.Range(0, mMineItem.Count)].name);
                    mineObj.transform.parent = this.transform;
                    mineObj.transform.localPosition = new Vector3(Random.Range(0, 2) > 0 ? 1 : -1, 0, -15);
                    mineObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
            }
        }
    }


    void Update()
    {
        if (GameManager.Instance.mPlayer == null)
        {
            return;
        }

        // With the default size 30 the limit is 45 units from the player's position.
        if (Mathf.Abs(gameObject.transform.position.x - GameManager.Instance.mPlayer.transform.position.x)
                >(size*1.5f) ||
                Mathf.Abs(gameObject.transform.position.z - GameManager.Instance.mPlayer.transform.position.z)
                > (size * 1.5f))
        {
            // The building is set 0.05 s after the enable, so a tile leaving sooner has none.
            if (buildingObj != null)
            {
                // The reference is cleared so it is not returned twice. Mines stay parented and
                // are shed by the pooler when this tile is next handed out.
                ObjectPooler.instance.DestroyGameObject(buildingObj);
                buildingObj = null;
            }
            ObjectPooler.instance.DestroyGameObject(gameObject);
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
