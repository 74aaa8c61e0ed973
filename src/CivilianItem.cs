using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 市民类
/// </summary>
public class CivilianItem : Destructible
{
    //模型列表
    public List<GameObject> mCivilianMeshs;

    //动画状态机
    public Animator animator;
    //速度
    public float mSpeed = 5.0f;
    //跑动时间
    public float mRunTime = 1.5f;
    //生存时间
    public float mLiftTime = 45;

    private bool isRun = true;

    public override void Initialize()
    {
        base.Initialize();
    }

    private void OnEnable()
    {
        //随机模型
        int index = Random.Range(0, mCivilianMeshs.Count);
        for(int i = 0; i < mCivilianMeshs.Count; i++)
        {
            if(i == index)
            {
                mCivilianMeshs[i].SetActive(true);
            }
            else
            {
                mCivilianMeshs[i].SetActive(false);
            }
        }

        isRun = true;

        // The civilian runs forward for mRunTime seconds and then stops in place. A stop still
        // pending from its last time in play is dropped first.
        CancelInvoke("StopRun");
        Invoke("StopRun", mRunTime);
    }

    public override void Hurt()
    {
        base.Hurt();

        SoundManager.Instance.PlaySoundByType(GameSoundType.EnemyDie);
        ObjectPooler.instance.DestroyGameObject(this.gameObject);
    }

    private void StopRun()
    {
        isRun = false;
        animator.SetFloat("Speed", 0);
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        if (isRun)
        {
            transform.position += transform.forward * Time.deltaTime * mSpeed;
        }

        var lPlayer = GameManager.Instance.mPlayer;
        // Civilians more than 50 units from the player go back to the pool.
        if (lPlayer != null && Vector3.Distance(transform.position, lPlayer.gameObject.transform.position) > 50)
        {
            ObjectPooler.instance.DestroyGameObject(this.gameObject);
        }
    }

    /// <summary>
    /// 掉水里
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Water"))
        {
            DestoryObj();
        }
    }
}
