/*
 * Builds the ground as a grid of pooled tiles around the player. InitPlane picks the tile list for
 * a game style and places nine tiles around the origin. Update then finds the player's grid cell
 * and, whenever the cell index changes on x or z, spawns the row of three tiles just beyond the
 * player on that side. Each tile is the list's first entry with a set probability, otherwise a
 * random later entry. mPlanes is set only by InitPlane, so that must run before the player crosses
 * a cell boundary.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaneManager : MonoBehaviour
{
    public static PlaneManager pm;
    public List<GameObject> mGrassPlanes, mDesertPlanes, mDarkPlanes, mTestPlanes;
    List<GameObject> mPlanes;

    GameObject plane;

    /// <summary>
    /// These are the player's cell indices from the previous Update, and they start from the
    /// inspector values.
    /// </summary>
    public int lastPx;
    public int lastPz;
    /// <summary>
    /// Grid spacing in world units for cell indices and new tile positions. PlaneCtrl copies it for
    /// its recycle distance.
    /// </summary>
    public int size = 30;
 
    #region Unity Function
    void Awake()
    {
        pm = this;
    }

    void Start()
    {
       
    }

    public void InitPlane(GameStyle style)
    {
        switch (style)
        {
            case GameStyle.StyleGrass:
                mPlanes = mGrassPlanes;
                break;
            case GameStyle.StyleDesert:
                mPlanes = mDesertPlanes;
                break;
            case GameStyle.StyleDark:
                mPlanes = mDarkPlanes;
                break;
            case GameStyle.StyleDebug:
                mPlanes = mTestPlanes;
                break;
            default:
                break;
        }

        // The start positions are the origin and its eight neighbours at 60-unit offsets.
        Vector3[] initPlanePos = new Vector3[9] 
        {new Vector3(0, 0, 0),
            new Vector3(60, 0, 0), new Vector3(-60, 0, 0),new Vector3(0, 0, 60),
            new Vector3(0, 0, -60), new Vector3(60, 0, -60),
            new Vector3(60, 0, 60),new Vector3(-60, 0, 60),
            new Vector3(-60, 0, -60) };

        // Picks mPlanes[0] half the time. Otherwise Random.Range(1, Count) picks a later entry,
        // which needs at least two entries.
        if (Random.Range(0, 10) < 5)
        {
            plane = mPlanes[0];
        }
        else
        {
            plane = mPlanes[Random.Range(1, mPlanes.Count)];
        }
        // One prefab is chosen for all nine start tiles, so the opening area is uniform.
        for (int i = 0; i < initPlanePos.Length; i++)
        {
            ObjectPooler.instance.GetPooledGameObject(plane.name, initPlanePos[i], Quaternion.identity);
        }
       
    }

    void Update()
    {
        if (GameManager.Instance.mPlayer == null)
        {
            return;
        }

        // The cell index is ceil((p - size/2) / size). With size 30, x 15 gives 0 and x 20 gives
        // ceil(5/30) = 1, so cell n covers (n - 0.5) * 30 < x <= (n + 0.5) * 30.
        int px = Mathf.CeilToInt((GameManager.Instance.mPlayer.transform.position.x - (size * 0.5f)) / size);
        int pz = Mathf.CeilToInt((GameManager.Instance.mPlayer.transform.position.z - (size * 0.5f)) / size);

        // Moving right spawns column px + 1 in rows pz, pz + 1 and pz - 1. The chance of the first
        // list entry rises from 5 to 6 to 8 in 10 across the three.
        if (px > lastPx)
        {
            #region 如果跑到右边;
            if (Random.Range(0, 10) < 5)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            //生成最右边的一行;
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px + 1) * size, 0, pz * size), Quaternion.identity);

            if (Random.Range(0, 10) < 6)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px + 1) * size, 0, (pz + 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 8)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px + 1) * size, 0, (pz - 1) * size), Quaternion.identity);
            #endregion
        }
        else if (px < lastPx)
        {
            #region 如果跑到左边;
            // Mirror of the right-hand case, using column px - 1.
            if (Random.Range(0, 10) < 5)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            //生成最左边的一行;
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px - 1) * size, 0, pz * size), Quaternion.identity);

            if (Random.Range(0, 10) < 6)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px - 1) * size, 0, (pz + 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 8)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px - 1) * size, 0, (pz - 1) * size), Quaternion.identity);
            #endregion
        }
        // z is checked independently of x, so a diagonal step into a new cell spawns both a column
        // and a row in the same frame.
        if (pz > lastPz)
        {         
            #region 如果跑到前面;
            // Moving forward spawns row pz + 1 in columns px, px + 1 and px - 1, with the same 5,
            // 6 and 8 in 10 odds.
            if (Random.Range(0, 10) < 5)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            //生成最前面的一行;
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3(px * size, 0, (pz + 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 6)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px + 1) * size, 0, (pz + 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 8)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px - 1) * size, 0, (pz + 1) * size), Quaternion.identity);

            #endregion
        }
        else if (pz < lastPz)
        {
            #region 如果跑到后面;
            // Mirror of the forward case, using row pz - 1.
            if (Random.Range(0, 10) < 5)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            //生成最后面的一行;
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3(px * size, 0, (pz - 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 6)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px + 1) * size, 0, (pz - 1) * size), Quaternion.identity);

            if (Random.Range(0, 10) < 8)
            {
                plane = mPlanes[0];
            }
            else
            {
                plane = mPlanes[Random.Range(1, mPlanes.Count)];
            }
            ObjectPooler.instance.GetPooledGameObject(plane.name, new Vector3((px - 1) * size, 0, (pz - 1) * size), Quaternion.identity);
            #endregion 
        }
        // Stored after both checks, so each boundary crossing spawns its tiles only once.
        lastPx = px;
        lastPz = pz;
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
