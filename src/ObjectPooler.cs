/*
 * Keeps named pools of inactive clones so gameplay code can reuse objects instead of instantiating
 * them. Awake publishes the instance and Start builds one pool per inspector template, so the
 * getters and InitPool work only after Start has created the dictionary. A getter hands back the
 * first inactive clone in its pool's list, unparented and reactivated, or instantiates and records
 * a new one when every clone is in use. Returning an object only deactivates it; it stays in its
 * pool's list, which only grows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler instance;

    #region Unity Function
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        dictionaryPool = new Dictionary<string, PoolType>();

        foreach (PoolTemplate pool in PooledObjects)
        {
            // Callers here look pools up by a prefab's name, so each template's Name must match
            // its prefab's name for those lookups to succeed.
            InitPool(pool.Name, pool.Prefab, prePoolAmount);
        }
    }
    #endregion

    #region Override Function
    public void InitPool(string poolKey, GameObject prefab, int initialSize = 0)
    {
        // A duplicate key is logged and ignored, so the first pool registered under a name keeps
        // its prefab and size.
        if(dictionaryPool.ContainsKey(poolKey))
        {
            Debug.Log("Trying to create a new pool, but " + poolKey + " already exists");
            return;
        }

        if(prefab == null)
        {
            Debug.LogError("Cannot create pool " + poolKey + " with a null prefab");
            return;
        }

        PoolType newPool = new PoolType();

        // The pool is registered before any clones are made. With initialSize 0 it starts empty
        // and grows on demand.
        dictionaryPool[poolKey] = newPool;
        newPool.prefab = prefab;

        newPool.listGameObjects = new List<GameObject>();

        for(int i = 0; i < initialSize; i ++)
        {
            GameObject newobj  =  Instantiate(prefab);
            newobj.SetActive(false);

            newPool.listGameObjects.Add(newobj);
        }
    }

    public GameObject GetPooledGameObject(string poolKey)
    {
        if(!dictionaryPool.ContainsKey(poolKey))
        {
            Debug.LogError("Trying to get pooled object " + poolKey + ", but the pool has not been created");
            return null;
        }

        PoolType pool = dictionaryPool[poolKey];
        List<GameObject> list = pool.listGameObjects;
        GameObject targetGameObject = null;

        // Inactivity is what marks a clone as free. This is a linear scan, and the first free
        // clone in list order is reused.
        foreach (GameObject pooled in list)
        {
            if (!pooled.activeSelf)
            {
                targetGameObject = pooled;
                break;
            }
        }

        if (targetGameObject != null)
        {
            targetGameObject.transform.parent = null;
         
            // Objects that had other pooled objects parented under them, such as a tile's building
            // or mines, return with extra children. The last children are detached and disabled
            // until the count matches the prefab's. For example, a prefab with 2 children that
            // comes back with 4 sheds the last 2.
            if (targetGameObject.transform.childCount != pool.prefab.transform.childCount)
            {
                while (targetGameObject.transform.childCount != pool.prefab.transform.childCount)
                {
                    Transform childTransform = targetGameObject.transform.GetChild(targetGameObject.transform.childCount - 1);
                    childTransform.parent = null;
                    childTransform.gameObject.SetActive(false);
                }
                targetGameObject.SetActive(true);

                return targetGameObject;
            }

            targetGameObject.SetActive(true);

            return targetGameObject;
        }

        // When no clone is free, a new instance is created and added, so the pool grows by one
        // with each such call.
        GameObject newGameObject = Instantiate(pool.prefab);
        pool.listGameObjects.Add(newGameObject);
        return newGameObject;
    }

    /// <summary>
    /// Uses the same selection as the overload above. Position and rotation are set before
    /// SetActive(true), and passed to Instantiate, so OnEnable already sees the new placement.
    /// </summary>
    public GameObject GetPooledGameObject(string poolKey, Vector3 position, Quaternion rotation)
    {
        if (!dictionaryPool.ContainsKey(poolKey))
        {
            Debug.LogError("Trying to get pooled object " + poolKey + ", but the pool has not been created");
            return null;
        }

        PoolType pool = dictionaryPool[poolKey];
        List<GameObject> list = pool.listGameObjects;
        GameObject targetGameObject = null;

        foreach (GameObject pooled in list)
        {
            if (!pooled.activeSelf)
            {
                targetGameObject = pooled;
                break;
            }
        }

        if (targetGameObject != null)
        {
            targetGameObject.transform.parent = null;

            if (targetGameObject.transform.childCount != pool.prefab.transform.childCount)
            {
                while (targetGameObject.transform.childCount != pool.prefab.transform.childCount)
                {
                    Transform childTransform = targetGameObject.transform.GetChild(targetGameObject.transform.childCount - 1);
                    childTransform.parent = null;
                    childTransform.gameObject.SetActive(false);
                }

                targetGameObject.transform.position = position;
                targetGameObject.transform.rotation = rotation;

                targetGameObject.SetActive(true);

                return targetGameObject;
            }

            targetGameObject.transform.position = position;
            targetGameObject.transform.rotation = rotation;

            targetGameObject.SetActive(true);

            return targetGameObject;
        }

        GameObject newGameObject = Instantiate(pool.prefab, position, rotation);
        pool.listGameObjects.Add(newGameObject);
        return newGameObject;
    }

    /// <summary>
    /// Destroies the game object, take target go back to the pool
    /// </summary>
    public void DestroyGameObject(GameObject go)
    {
        // Works on any GameObject and never looks up a pool: it only unparents, deactivates and
        // resets the transform.
        go.transform.parent = null;
        go.SetActive(false);
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
    }

    public void DestroyGameObjectByPoolName(string poolKey)
    {
        if (!dictionaryPool.ContainsKey(poolKey))
        {
            Debug.LogError("Trying to get pooled object " + poolKey + ", but the pool has not been created");
            return;
        }

        PoolType pool = dictionaryPool[poolKey];
        List<GameObject> list = pool.listGameObjects;

        // Deactivates every active clone of one pool at once. Parents are left as they are; the
        // getters clear them on reuse.
        foreach (GameObject go in list)
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
                go.transform.position = Vector3.zero;
                go.transform.rotation = Quaternion.identity;
            }

        }
    }
    #endregion 

    #region Property Function
 #endregion

    #region GameObject Reference 

    #endregion

    #region Fild Attribute
    Dictionary<string, PoolType> dictionaryPool;

    [SerializeField]
    int prePoolAmount;
    [SerializeField]
    List<PoolTemplate> PooledObjects;
    #endregion

    #region Access Function
    #endregion

    #region General Function

    #endregion

    #region Common Function

    #endregion

    /// <summary>
    /// Inspector entry that pairs a pool key with the prefab to clone.
    /// </summary>
    [System.Serializable]
    class PoolTemplate
    {
        public string Name;
        public GameObject Prefab;
    }

    /// <summary>
    /// Runtime record of one pool. The prefab is used for new instances and child-count checks, and
    /// the list holds every clone made from it.
    /// </summary>
    public class PoolType
    {
        public GameObject prefab;
        public List<GameObject> listGameObjects;
    }
}
