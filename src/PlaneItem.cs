/*
 * Flies a plane toward the player on the horizontal plane, turning at a limited rate and moving
 * forward at a fixed speed each frame. It fires from its fire points on a cooldown while the
 * player is within mLookAtArea. Steering and firing both stop while there is no player. Firing
 * works as in EnemyItem: one bullet per fire point, each turned to mFireBody's rotation, and a new
 * volley every sourceRateOfFire seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// 飞机类
/// </summary>
public class PlaneItem : Avatar
{
    private Vector3 target;
    public GameObject blood;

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
    //攻击区域
    public float mLookAtArea = 10;


    //基础信息
    public float speed = 15.0f;
    public float rotSpeed = 90;
    public float smoothTime = 0.3f;
    public int myScore = 1;

    public float ps = .05f;
    public float atk = 20;

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        //玩家不存在
        if (GameManager.Instance.mPlayer == null)
        {
            return;
        }

        //计算转向
        var targetDir = GameManager.Instance.mPlayer.transform.position - this.transform.position;
        // Zeroing y keeps the target direction level, so the turn toward the player stays
        // horizontal.
        targetDir.y = 0f;
        float step = rotSpeed * Mathf.Deg2Rad * Time.deltaTime;

		// The plane turns at most rotSpeed degrees per second (RotateTowards takes radians), so it
		// flies in curves.
		Vector3 rotDir = Vector3.RotateTowards (this.transform.forward, targetDir, step, 0);

		Debug.DrawRay (this.transform.position, rotDir, Color.red);

		this.transform.rotation = Quaternion.LookRotation(rotDir);
        
        // The plane moves along its new facing at speed units per second.
        transform.position += transform.forward * speed * Time.deltaTime;

        Fire();
    }

    /// <summary>
    /// 开火
    /// </summary>
    private void Fire()
    {
        //若不在游戏中
        if (GameManager.Instance.mGameState != GameState.GameRun)
        { return; }

        //玩家超出攻击范围
        if (GameManager.Instance.mPlayer != null &&
            Vector3.Distance(this.transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) > mLookAtArea)
        { return; }

        //计算速射
        cooldown = Mathf.Max(0, cooldown - Time.deltaTime);

        // A sourceRateOfFire of 0.5 gives one volley every half second while the player is in
        // range.
        if (cooldown == 0)
        {
            cooldown = this.sourceRateOfFire;
            for (int i = 0; i < mFirePoint.Count; i++)
            {
                //生成子弹
                GameObject lBullet = Projectiles.Create(mBullet, mFirePoint[i].position);        //子弹生成后的角度

                // Every bullet takes mFireBody's rotation, not its own fire point's rotation.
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
}
