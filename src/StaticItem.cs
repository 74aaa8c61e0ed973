/*
 * Makes an object that, once hurt, scores, leaves a debris burst sized to it, or a blood burst
 * when blood is set, and then is hidden.
 */
using UnityEngine;

/// <summary>
/// 静态类
/// </summary>
public class StaticItem : Destructible
{
    // Use this for initialization
    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// 受伤
    /// </summary>
    public override void Hurt()
    {
        base.Hurt();

        if (blood == null)
        {
            Effects.AddDestruction(base.gameObject);
        }
        else
        {
            Effects.Create("BloodBurst", base.transform.position, true);
        }

        DestoryObj();
    }
}
