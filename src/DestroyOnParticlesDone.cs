using UnityEngine;

/// <summary>
/// 粒子播放完后销毁
/// </summary>
public class DestroyOnParticlesDone : MonoBehaviour
{
    // Check this when debugging
    ParticleSystem[] systems;

    RandomAudioClip[] randomAudioClips;

    //是否处于对象池中
    private bool isInObjectPool = false;

    /// <summary>
    /// 设置已处于对象池中标识
    /// </summary>
    public void SetIsInObjectPool()
    {
        this.isInObjectPool = true;
    }

    public void Awake()
    {
        systems = gameObject.GetComponentsInChildren<ParticleSystem>(true);

        //Always assume that particles were set to loop mode..
        foreach (var loopingSystem in systems)
        {
            loopingSystem.loop = false;
        }

        randomAudioClips = gameObject.GetComponentsInChildren<RandomAudioClip>();
    }

    void Update()
    {
        foreach (var system in systems)
        {
            // If any is alive or is emitting, return
            if (system.IsAlive() || system.particleCount > 0)
            {
                return;
            }
        }

        // All of the systems were dead, destroy object..
        if (isInObjectPool)
        {
            ObjectPooler.instance.DestroyGameObject(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
