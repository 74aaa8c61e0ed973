/*
 * Makes a building that, once hurt with a destruction weight of at least 10, sinks into the ground
 * in steps and then is hidden and may drop a pickup. Hurt starts the collapse: it spawns
 * civilians, shakes the camera and enters the Destruction state. After that, UpdateState
 * alternates a fading Perlin-noise shake with a short eased drop of one unit. Both steps work from
 * sourcePosition, and each drop lowers it, so the building walks down until it reaches minY.
 * Lighter buildings score only once, because isHurt then blocks every later Hurt.
 */
using UnityEngine;

/// <summary>
/// 建筑物类
/// </summary>
public class BuildingItem : Destructible
{
    //状态机
    public enum States
    {
        Idle = 0,
        Shake = 1,  //happens on hit
        Destruction = 2,
    }
    [Header("States")]
    public States state;

    /// <summary>
    /// shakeTimer counts the current shake, which ends when it reaches shakeMaxTime; SetFall lowers
    /// shakeMaxTime to 0.2.
    /// </summary>
    private float shakeTimer = 0,// to exit on timer
                    shakeMaxTime = 0.3f; // for framerate frie camshake

    //震动偏移量
    private Vector3 shakeOffset = Vector3.zero;
    private Vector3 shakeStart = Vector3.zero;

    //震动速度
    private float speed = 30;

    /// <summary>
    /// fallTime runs from 0 to sourceFallTime during one drop, so each drop lasts 0.1 seconds.
    /// </summary>
    private float fallTime = 0,
                    sourceFallTime = 0.1f;

    //平时位置
    private Vector3 sourcePosition;

    //文明人物
    public GameObject mCivilian;
    //金币
    public GameObject mPickUpCoin;
    //血包
    public GameObject mPickUpHealth;
    //加速包
    public GameObject mPickUpPower;

    //初始时在地面上产生尘土效果
    private GameObject destructionEmitter;
    //边界
    private Bounds bounds;
    //最低点
    private float minY = 0;
    //临时的位置
    private Vector3 tempSourcePosition;

    public override void Initialize()
    {
        base.Initialize();

        sourcePosition = base.gameObject.transform.position;
        tempSourcePosition = sourcePosition;
        isHurt = false;
    }

    private void OnEnable()
    {
        // A pooled building comes back without a new Start, so its rest point, hurt flag, drop
        // length and state are set again here.
        sourcePosition = base.gameObject.transform.position;
        tempSourcePosition = sourcePosition;
        isHurt = false;
        sourceFallTime = 0.1f;

        state = States.Idle;
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        switch (state)
        {
            case States.Idle:
                break;
            case States.Shake:
                break;
            case States.Destruction:
                // A fall runs only after the shake timer is spent. Each finished fall calls
                // AddShake, which restarts that timer, so the two alternate.
                if (shakeTimer < shakeMaxTime)
                {
                    Shake();
                }
                else if (fallTime < sourceFallTime)
                {
                    Fall();
                }

                //销毁物体
                if (base.gameObject.transform.position.y <= minY)
                {
                    DestoryObj();
                }
                break;
        }
    }

    /// <summary>
    /// 受伤
    /// </summary>
    public override void Hurt()
    {
        if (isHurt)
        {
            return;
        }

        base.Hurt();

        // The rest point is taken at the moment of the hit, and Shake and Fall both measure from
        // it.
        sourcePosition = base.gameObject.transform.position;

        //音效
        if (this.GetComponent<RandomAudioClip>() != null)
        {
            this.GetComponent<RandomAudioClip>().Play();
        }

        // Below weight 10 the hit only adds score and sound, and the building stays standing.
        if (destructionWeight >= 10)
        {
            // Random.Range with ints excludes its upper bound, so 2 to 4 civilians appear.
            SpawnCivilian(Random.Range(2, 5));
            CamShake.cs.Shake(0.5f);
            SetDestruction();

            GameManager.Instance.HandheldVibrate();
        }
    }

    /// <summary>
    /// 销毁物体
    /// </summary>
    public override void DestoryObj()
    {
        base.DestoryObj();
        // In UpdateState this is reached only in the Destruction state, which SetDestruction
        // enters after creating destructionEmitter.
        destructionEmitter.GetComponent<ParticleSystem>().Stop();
        destructionEmitter.AddComponent<DestroyOnParticlesDone>();

        SpawnPickUp();
    }

    /// <summary>
    /// 生成市民
    /// </summary>
    /// <param name="anAmount"></param>
    private void SpawnCivilian(int anAmount)
    {
        if (mCivilian == null)
        {
            return;
        }

        //Spawn humans
        int rotDeg = Random.Range(0, 360);
        // Civilians fan out from the building's center. Each faces rotDeg and steps 3 units
        // forward, and the next angle is 30 to 44 degrees further on.
        for (int i = 0; i < anAmount; i++)
        {
            GameObject lClone = Civilians.Create(mCivilian, this.transform.position);
            lClone.transform.rotation = Quaternion.Euler(0, rotDeg, 0);
            lClone.transform.position += lClone.transform.forward * 3.0f;
            rotDeg += 30 + Random.Range(0, 15);
        }
    }

    /// <summary>
    /// 掉落奖励（金币，血，加速）
    /// </summary>
    private void SpawnPickUp()
    {
        // Both bounds are ints, so lChance is a whole number from 0 to 9: 0 gives a coin, 1 or 2
        // health, 3 power, and 4 to 9 nothing, that is 10, 20, 10 and 60 percent.
        float lChance = Random.Range(0, 10);
        if (lChance < 4)
        {
            GameObject pickup = null;
            if (lChance < 1)
            {
                if (mPickUpCoin != null)
                {
                    pickup = Instantiate(mPickUpCoin);
                }
            }
            else if (lChance < 2.5)
            {
                if (mPickUpHealth != null)
                {
                    pickup = Instantiate(mPickUpHealth);
                }
            }
            else if (lChance < 4)
            {
                if (mPickUpPower != null)
                {
                    pickup = Instantiate(mPickUpPower);
                }
            }
            if (pickup != null)
            {
                // The pickup sits on the ground at y 0 under the building's parent, not under the
                // building, which base.DestoryObj has already deactivated.
                pickup.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
                pickup.transform.parent = this.gameObject.transform.parent;
            }
        }
    }

    void SetDestruction()
    {
        destructionEmitter = Effects.Create("BuildingDestructionEmitter", base.gameObject.transform.position, true);
        bounds = base.gameObject.GetComponent<Renderer>().bounds;
        var lSize = bounds.size;
        // The dust emitter is stretched to the renderer's x and z footprint, with a height scale
        // of 1.
        destructionEmitter.transform.localScale = new Vector3(lSize.x, 1, lSize.z);

        minY = sourcePosition.y - bounds.size.y;

        state = States.Destruction;
        // SetFall resets fallTime and shortens later shakes to 0.2 seconds.
        SetFall();
    }

    /// <summary>
    /// 设置震动
    /// </summary>
    void AddShake()
    {
        shakeTimer = 0;
        shakeOffset = Vector3.one * 1.0f;
        // A random start point in the noise field gives each shake a different path.
        shakeStart = new Vector3(Random.Range(-1000f, 1000f), 0, Random.Range(-1000f, 1000));

        // This keeps a collapse from being turned back into a plain shake.
        if (state != States.Destruction)
        {
            state = States.Shake;
        }
    }

    /// <summary>
    /// 晃动
    /// </summary>
    void Shake()
    {
        float offsetZ, offsetX;
        Vector3 newOffset = Vector3.zero;

        //timer
        shakeTimer += Time.deltaTime;
        // Min clamps lPerc to exactly 1 at the end, which the lPerc == 1 test below relies on.
        float lPerc = Mathf.Min(1.0f, shakeTimer / shakeMaxTime);
        float lInv = 1.0f - lPerc;
        float lSpeed = speed * lPerc;
        float s1 = shakeStart.x + lSpeed;
        float s2 = shakeStart.z + lSpeed;
        // PerlinNoise gives 0 to 1, remapped here to -1 to 1. Each axis samples its own line of
        // noise, moving up to 30 units along it over the shake.
        offsetX = Mathf.PerlinNoise(s1, 0) * 2 - 1;
        offsetZ = Mathf.PerlinNoise(0, s2) * 2 - 1;
        // Multiplying by lInv fades the swing to nothing as the shake ends; with the offset of one
        // set by AddShake, the largest swing is one unit.
        offsetX *= shakeOffset.x * lInv;
        offsetZ *= shakeOffset.z * lInv;

        // The offset runs along the building's own right and forward axes and is added to
        // sourcePosition, so each frame replaces the last offset rather than adding to it.
        newOffset += this.gameObject.transform.right * offsetX;
        newOffset += this.gameObject.transform.forward * offsetZ;

        //Apply shake force
        base.gameObject.transform.position = sourcePosition + newOffset;

        // At the end, a shake during the collapse hands over to a new fall through SetFall.
        if (lPerc == 1)
        {
            if (state != States.Destruction)
            {
                state = States.Idle;
            }
            else
            {
                SetFall();
            }
        }
    }


    /// <summary>
    /// 设置掉落
    /// </summary>
    void SetFall()
    {
        fallTime = 0.0f;

        shakeMaxTime = 0.2f; //for extra fast shake on falling
    }


    /// <summary>
    /// 掉落
    /// </summary>
    void Fall()
    {
        // Clamping the time to sourceFallTime makes lPerc end at exactly 1.
        fallTime = Mathf.Min(sourceFallTime, fallTime + Time.deltaTime);
        float lPerc = (fallTime / sourceFallTime);
        // This is a sine ease: halfway, lPerc 0.5 becomes sin 45 degrees, about 0.71, so the drop
        // starts fast and slows.
        lPerc = Mathf.Sin(lPerc * 90 * Mathf.Deg2Rad);

        // Lerp from 0 to 1 leaves lPerc unchanged, so every fall is one unit deep.
        float lTargetPos = Mathf.Lerp(0, 1, lPerc);

        // x and z come from sourcePosition, which also removes any offset left by the shake.
        Vector3 lTempPos = sourcePosition - new Vector3(0, lTargetPos, 0);
        base.gameObject.transform.position = lTempPos;

        if (lPerc == 1)
        {
            // Lowering the rest point makes the next shake and fall start from the new height.
            sourcePosition.y = lTempPos.y;
            AddShake();
        }
    }
}
