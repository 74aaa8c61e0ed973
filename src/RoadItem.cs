using UnityEngine;

/// <summary>
/// 道路类
/// </summary>
public class RoadItem : Destructible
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

        //挂载粒子效果
        if (blood == null)
        {
            Effects.AddDestruction(base.gameObject);
        }
        else
        {
            Effects.Create("BloodBurst", base.transform.position, true);
        }

        //销毁 -> 栈
        ObjectPooler.instance.DestroyGameObject(this.gameObject);
    }

    /// <summary>
    /// 更新周期
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        //超出这个点回收
        var lPlayer = GameManager.Instance.mPlayer;
        // Road pieces more than 80 units from the player go back to the pool.
        if (lPlayer != null && Vector3.Distance(transform.position, lPlayer.gameObject.transform.position) > 80)
        {
            ObjectPooler.instance.DestroyGameObject(this.gameObject);
        }
    }
}
