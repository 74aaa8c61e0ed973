/*
 * Places effect objects, taken from the object pool or freshly instantiated, under one shared
 * _Effects parent, and can mark them to go away once their particles finish. Initialize must run
 * before any Create, AddDestruction or Reset, since each of them uses parentObject. AddDestruction
 * sizes a pooled debris burst to an object's bounds, and Reset destroys everything under the
 * parent.
 */
using UnityEngine;

/// <summary>
/// The is used to bring instantiation and "system parallel destruction" to effects.
/// </summary>
public class Effects : MonoBehaviour
{
    public static GameObject parentObject;

    public static void Initialize()
    {
        // An existing _Effects object in the scene is reused; otherwise a new one is made.
        parentObject = GameObject.Find("_Effects");
        if (parentObject == null)
        {
            parentObject = new GameObject("_Effects");
        }

        Debug.Log("[Effects] Available...");
    }

    /// <summary>
    /// Creates an effect by a given id (from the object pool)
    /// </summary>
    /// <param name="aPoolName"></param>
    /// <param name="aPosition"></param>
    /// <returns></returns>
    public static GameObject Create(string aPoolName, Vector3 aPosition, bool autoDestroy)
    {
        var lObject = ObjectPooler.instance.GetPooledGameObject(aPoolName);

        if (autoDestroy)
        {
            // Pooled effects get the pool flag, so DestroyOnParticlesDone returns them to the pool
            // instead of destroying them.
            lObject.AddComponent<DestroyOnParticlesDone>().SetIsInObjectPool();
        }


        lObject.transform.position = aPosition;
        lObject.transform.parent = parentObject.transform;

        return lObject;
    }

    public static GameObject Create(GameObject obj, Vector3 aPosition, bool autoDestroy)
    {
        var lObject = Instantiate(obj);

        if (autoDestroy)
        {
            // Instances made here lack the flag, so they are destroyed outright when their
            // particles are done.
            lObject.AddComponent<DestroyOnParticlesDone>();
        }

        lObject.transform.position = aPosition;
        lObject.transform.parent = parentObject.transform;

        return lObject;
    }

    public static GameObject AddDestruction(GameObject anObject)
    {
        Bounds lBounds;

        // Bounds come from the MeshRenderer when there is one, otherwise from a BoxCollider.
        if (anObject.GetComponent<MeshRenderer>() == null)
        {
            lBounds = anObject.GetComponent<BoxCollider>().bounds;
        }
        else
        {
            lBounds = anObject.GetComponent<MeshRenderer>().bounds;
        }


        var lSize = lBounds.size;
        var lMag = Vector3.Magnitude(lSize);

        // The particle count grows with the bounds' diagonal: bounds of 3 by 4 by 12 have
        // magnitude 13, giving 26 particles, and small objects still get at least 5.
        int ps_count = Mathf.Max(5, Mathf.RoundToInt(lMag) * 2);
        Vector3 lScale = lSize;

        lScale *= 0.8f;

        var lObject = ObjectPooler.instance.GetPooledGameObject("Destruction");

        var lSystems = lObject.GetComponentsInChildren<ParticleSystem>();

        foreach (var ps in lSystems)
        {
            ps.gameObject.transform.localScale = lScale;
            // Only systems with these three names emit; any other child system is scaled but left
            // alone.
            switch (ps.name)
            {
                case "DestructionDebris_PS":
                    ps.Emit(ps_count);
                    break;
                case "DestructionBurst_PS":
                    ps.Emit(ps_count);
                    break;
                case "DestructionSmoke_PS":
                    ps.Emit(ps_count);
                    break;
            }
        }

        lObject.transform.position = lBounds.center;
        // Moving down half the height from the bounds' center puts the burst at the object's base.
        lObject.transform.Translate(0, -lBounds.size.y * 0.5f, 0);
        lObject.AddComponent<DestroyOnParticlesDone>().SetIsInObjectPool();
        lObject.transform.parent = parentObject.transform;

        return lObject;
    }

    public static void Reset()
    {
        // The list includes inactive children and the parent itself; the parent is skipped so only
        // its children are destroyed.
        var list = parentObject.GetComponentsInChildren<Transform>(true);
        foreach(var child in list)
        {
            if(child == parentObject.transform)
            {
                continue;
            }

            Destroy(child.gameObject);
        }
    }

}
