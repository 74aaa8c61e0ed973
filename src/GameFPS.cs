/*
 * Shows a frames-per-second figure in large red text. The figure is recomputed every
 * updateInterval seconds of real time as the frames counted divided by the time elapsed, so time
 * scale does not affect it.
 */
using UnityEngine;

public class GameFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private double lastInterval; // Last interval end time

    private int frames = 0; // Frames over current interval

    private float fps; // Current FPS

    void Start()
    {
       lastInterval = Time.realtimeSinceStartup;
       frames = 0;
    }

    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.background = null;
        style.normal.textColor = new Color(1.0f, 0f, 0f);
        style.fontSize = 40;

        GUILayout.Label(" " + fps.ToString("f2"), style);
    }

    void Update()
    {
        ++frames;

        float timeNow = Time.realtimeSinceStartup;

        if (timeNow > lastInterval + updateInterval)
        {
            // For example, 31 frames over 0.52 seconds gives about 59.6.
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
