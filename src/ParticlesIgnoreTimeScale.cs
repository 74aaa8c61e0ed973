using UnityEngine;

public class ParticlesIgnoreTimeScale : MonoBehaviour
{
    // A reference to your particles
    ParticleSystem[] systems;

    // Find the particles attached to this object
    void Awake ()
    {
        systems = GetComponentsInChildren<ParticleSystem>();
    }

    void Update ()
    {
        foreach (var system in systems)
        {
            // Simulate ignoring the timeScale
            system.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
