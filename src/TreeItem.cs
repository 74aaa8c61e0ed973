/*
 * Makes a tree that scores, bursts into debris sized to it and is hidden once hurt.
 */
using UnityEngine;

/// <summary>
/// 树
/// </summary>
public class TreeItem : Destructible
{
    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Hurt()
    {
        base.Hurt();

        Effects.AddDestruction(base.gameObject);
        DestoryObj();
    }
}
