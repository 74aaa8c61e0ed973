using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 可受损对象
/// </summary>
public class Destructible : Avatar
{
    [Header("common destory effect")]
    public GameObject blood;
    public Renderer meshRenderer;
    public GameObject houseFloor;      //破碎后的地板

    private GameObject houseFloorObj;  //破碎后的地板

    public int myScore = 1;        //分数
    public int destructionWeight = 1;  //破坏度，达到10就倒塌

    //ai
    public float mAttackDamage;

    //is hurt
    protected bool isHurt;

    protected int mHp = 0;        //血量

    //texture
    internal MeshRenderer[] meshRenderers;
    internal Dictionary<MeshRenderer, Material[]> sourceMaterials;
    protected Material hitMaterial;
    protected int hitFrames = 4;
    internal float hitDuration = 0;
    protected bool hitMaterialsOn = false;

    public override void Initialize()
    {
        base.Initialize();

        if (meshRenderer == null && base.gameObject.GetComponent<Renderer>() != null)
        {
            meshRenderer = base.gameObject.GetComponent<Renderer>();
        }

        //地板 开始时先移开场景，破坏后移过来
        if(houseFloor != null)
        {
            if(houseFloorObj == null)
            {
                houseFloorObj = Instantiate(houseFloor);
            }

            var lScale = Vector3.one;
            if (meshRenderer != null)
            {
                lScale = meshRenderer.bounds.size;
            }

            // The floor sits 0.1 above the object, sized to its renderer's footprint (1 by 1
            // without one), under the same parent.
            houseFloorObj.transform.position = base.transform.position + new Vector3(0,0.1f,0);
            houseFloorObj.transform.parent = base.gameObject.transform.parent;
            houseFloorObj.transform.localScale = new Vector3(lScale.x, 1, lScale.z);
        }

        isHurt = false;
        // Hit points come from the score with integer division: myScore 1 gives 1 hp, 5 gives 3,
        // 10 gives 6.
        mHp = myScore / 2 + 1;
        //Flashing texture
        SetupHitMaterials();
    }

    /// <summary>
    /// A pooled object comes back without a new Start, so its hit points are set back as it leaves play.
    /// </summary>
    void OnDisable()
    {
        mHp = myScore / 2 + 1;
    }

    /// <summary>
    /// 受伤
    /// </summary>
    public override void Hurt()
    {
        isHurt = true;
        //加分
        GameManager.Instance.AddScore(myScore);
    }

    /// <summary>
    /// 销毁对象
    /// </summary>
    public override void DestoryObj()
    {
        base.DestoryObj();
        //先隐藏对象
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 每帧更新
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();

        //substract hit timer
        if (hitDuration > 0)
        {
            // The time is clamped at zero so the equality test below can restore the materials.
            hitDuration = Mathf.Max(0, hitDuration - Time.deltaTime);
        }
        //swap back to normal textures
        if (hitDuration == 0 && hitMaterialsOn)
        {
            //swap sprites
            foreach (var lPair in sourceMaterials)
            {
                lPair.Key.sharedMaterials = lPair.Value;
            }
            hitMaterialsOn = false;
        }
    }

    //set up / store sprite & material information for flashing textures when hit
    public void SetupHitMaterials()
    {
        meshRenderers = base.gameObject.GetComponentsInChildren<MeshRenderer>();
        sourceMaterials = new Dictionary<MeshRenderer, Material[]>();

        //遍历所有渲染器，如果已启用，就添加到sourceMaterials
        foreach (MeshRenderer lRend in meshRenderers)
        {
            if (!lRend.enabled)
                continue;
            // Only renderers enabled at setup are stored, so only those flash and are restored.
            sourceMaterials[lRend] = lRend.sharedMaterials;
        }

        if (hitMaterial == null)
        {
            hitMaterial = Resources.Load("Effects/DefaultHit_Material") as Material;
        }
    }

    /// <summary>
    /// 被子弹击中
    /// </summary>
    public void BulletHit(int damage = 1)
    {
        // The killing hit skips the flash and goes to Hurt.
        mHp -= damage;
        if (mHp <= 0)
        {
            //被击中
            Hurt();
        }
        else
        {
            //swap sprites
            foreach (var lPair in sourceMaterials)
            {
                lPair.Key.sharedMaterial = hitMaterial;
            }
            // The flash lasts about hitFrames frames at the current frame time, 4 by default.
            hitDuration = Time.deltaTime * hitFrames;
            hitMaterialsOn = true;
        }
    }
}
