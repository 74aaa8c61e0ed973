/*
 * Starts every stopped particle system on the object and its active children, either once at Start
 * when isAutoPlay is set or whenever PlayInChildren is called.
 */
using UnityEngine;

/// <summary>
/// 播放子物体粒子
/// </summary>
public class EffectPlayInChildren : MonoBehaviour {
    //是否自动播放
    public bool isAutoPlay = false;

    // Initialization
    void Start ()
    {
        if (isAutoPlay)
        {
            PlayInChildren();
        }
    }

    /// <summary>
    /// 播放子物体粒子
    /// </summary>
    public void PlayInChildren()
    {
        ParticleSystem[] list = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in list)
        {
            if (system.isStopped)
            {
                system.Play();
            }
        }
    }
}
