/*
 * Drives a ground enemy each frame. It can turn its gun toward a nearby player, fires from every
 * fire point on a cooldown, and can walk toward the player while it stays near where it was
 * placed. All three behaviors read the player and game state from GameManager.Instance, and firing
 * and walking stop outside the GameRun state. When hurt, it scores, plays a death sound if it is
 * human, leaves a blood burst at ground level and returns to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敌人
/// </summary>
public class EnemyItem : Destructible
{
    //枪支部分
    [Header("Fire")]
    //可旋转枪口
    public Transform mFireBody;
    //枪口列表
    public List<Transform> mFirePoint;
    //子弹预设
    public GameObject mBullet;
    //开火特效
    public GameObject muzzleFlash;
    //发射速率
    public float sourceRateOfFire;
    //是否瞄准玩家
    public bool mIsLookAtPlayer;
    //发射速率计时器
    private float cooldown;

    [Header("TankAI")]
    public bool isEnableTankAI = false;     //是否启动追踪AI
    //搜索区域
    public float mLookAtArea = 10;
    //活动面积
    public float mAreaLen = 5;
    //跑动速度
    public float mRunSpeed = 2;
    //是否人物
    public bool isHuman = false;

    /// <summary>
    /// initPos is the point RunAtPlayer measures the enemy's roaming square from.
    /// </summary>
    private Vector3 initPos;

    public override void Initialize()
    {
        base.Initialize();
        initPos = transform.position;
    }

    /// <summary>
    /// A pooled enemy comes back without a new Start, so its post is taken again as it comes back into play.
    /// </summary>
    void OnEnable()
    {
        initPos = transform.position;
    }

    /// <summary>
    /// 受伤
    /// </summary>
    public override void Hurt()
    {
        base.Hurt();

        if (isHuman == true)
        {
            SoundManager.Instance.PlaySoundByType(GameSoundType.EnemyDie);
        }
        // The blood burst is placed at y 0 below the enemy and is a pooled effect that goes back
        // to the pool when its particles end.
        Effects.Create("BloodBurst", new Vector3(transform.position.x, 0, transform.position.z), true);
        ObjectPooler.instance.DestroyGameObject(this.gameObject);
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        // The gun is aimed before firing, so bullets made this frame take its new rotation.
        LookAtPlayer();
        Fire();
        RunAtPlayer();
    }

    /// <summary>
    /// 开火
    /// </summary>
    private void Fire()
    {
        //若不在游戏中
        if (GameManager.Instance.mGameState != GameState.GameRun)
        { return; }

        // Firing also pauses while the revive offer is shown.
        if (GameManager.Instance.isReviveShow)
        { return; }

        //玩家超出攻击范围
        if (GameManager.Instance.mPlayer != null &&
            Vector3.Distance(this.transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) > mLookAtArea)
        { return; }

        //计算速射
        cooldown = Mathf.Max(0, cooldown - Time.deltaTime);
        // cooldown counts down to 0 and then restarts at sourceRateOfFire, so a volley leaves
        // every sourceRateOfFire seconds; a value of 0 fires every frame the player is in range.
        if (cooldown == 0)
        {
            cooldown = this.sourceRateOfFire;
            // Each fire point gets one bullet, and every bullet faces the same way as mFireBody,
            // whatever that point's own rotation is.
            for (int i = 0; i < mFirePoint.Count; i++)
            {
                //生成子弹
                GameObject lBullet = Projectiles.Create(mBullet, mFirePoint[i].position);        //子弹生成后的角度
                lBullet.transform.rotation = mFireBody.rotation;        //发射音效
                if (mFirePoint[i].GetComponent<AudioSource>() != null)
                {
                    mFirePoint[i].GetComponent<AudioSource>().Play();
                }
                //枪口特效
                if (muzzleFlash != null)
                {
                    Effects.Create(muzzleFlash, mFirePoint[i].position, true);
                }
            }
        }
    }

    /// <summary>
    /// 看着玩家
    /// </summary>
    private void LookAtPlayer()
    {
        //未开启瞄准则不起作用
        if (!mIsLookAtPlayer)
        { return; }

        if (GameManager.Instance.mPlayer == null)
        { return; }

        //控制枪口
        if (Vector3.Distance(this.transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) < mLookAtArea)
        {   
            //赋予上为枪口y坐标
            var targetPosition = GameManager.Instance.mPlayer.transform.position;
            // The target is set to the gun's height, so LookAt turns the gun only around the
            // vertical axis.
            targetPosition.y = mFireBody.position.y;
            mFireBody.LookAt(targetPosition);
        }
    }

    private void RunAtPlayer()
    {
        //若不在游戏中
        if (GameManager.Instance.mGameState != GameState.GameRun)
        { return; }

        //未开启AI则不起作用
        if (!isEnableTankAI || GameManager.Instance.mPlayer == null)
        { return; }

        // The enemy moves only while it is less than mAreaLen from initPos on both x and z. Once
        // it is past that square, this method does not move it again until OnEnable takes a new
        // initPos.
        if(Mathf.Abs(base.transform.position.x - initPos.x) < mAreaLen)
        {
            if (Mathf.Abs(base.transform.position.z - initPos.z) < mAreaLen)
            {
                if (Vector3.Distance(this.transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) < mLookAtArea)
                {
                    //保持自身y坐标
                    var targetPos = GameManager.Instance.mPlayer.transform.position;
                    // Keeping its own y makes the enemy walk level toward the player.
                    targetPos.y = transform.position.y;
                    transform.LookAt(targetPos);
                    transform.position += transform.forward * Time.deltaTime * mRunSpeed;
                }
            }
        }        
    }
}
