/*
 * Drives a pooled enemy that chases the player and dies on its first hit. Each enable rerolls its
 * run speed and visible body and clears isDead. UpdateState turns and moves it toward a nearby
 * player, and returns it to the pool once the player is over 50 units away. Hurt plays the death
 * effects, counts the kill and returns it to the pool after 1.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Zombie : Destructible {

    public ZombieKind zombieKind;

    /// <summary>
    /// Each enable shows one entry picked at random and hides the others, so a reused pooled zombie
    /// can change its look.
    /// </summary>
    public GameObject[] meshBodys = null;                   // Zombie Mesh
    public float sourceRateOfFire;                          // Zombie Attack Speed

    public bool isHuman;                                    // Status
    Vector3 initPos;
    float speed;                                            // Speed
    float areaLen;                                          // Radruis
    [HideInInspector]
    public bool isDead = false;                             // Dead Status
    public Animator animator;                               // Animator Component

    [Header("RangAI")]
    public Vector2 mAreaLen = new Vector2( 12f, 18f );      // Range Radruis
    public Vector2 mRunSpeed = new Vector2( 1f, 2f );       // Range Speed
    /// <summary>
    /// Within this distance the zombie turns to face the player and runs at them; beyond it, the
    /// zombie stands still.
    /// </summary>
    public float mLookAtArea = 10f;                         // Range Attack

    public override void Initialize()
    {
        base.Initialize();

    }

    void OnEnable(){

        initPos = transform.position;
        speed = Random.Range (mRunSpeed.x,mRunSpeed.y);
        areaLen =Random.Range (mAreaLen.x, mAreaLen.y);

        int index = Random.Range(0, meshBodys.Length);
        for (int i = 0; i < meshBodys.Length; i++)
        {
            if (i == index)
            {
                meshBodys[i].SetActive(true);
            }
            else
            {
                meshBodys[i].SetActive(false);
            }
        }

        isDead = false;
    }

    public override void Hurt()
    {
        // Returning early keeps repeated hits during the 1.2 second death delay from counting the
        // kill twice or restarting the removal.
        if (isDead)
        {
            return;
        }

        base.Hurt ();

        if (isHuman)
        {
            if(zombieKind == ZombieKind.ZombieBig)
            {
                SoundManager.Instance.PlaySoundByType(GameSoundType.BigEnemyDie);
                GameManager.Instance.HandheldVibrate();
            }
            else
            {
                SoundManager.Instance.PlaySoundByType(GameSoundType.EnemyDie);
            }
        }
      
        animator.SetTrigger("Dead");
        isDead = true;

        GameManager.KillZombieThisPlay += 1;        
        StartCoroutine(DestoryItem());
    }

    IEnumerator DestoryItem()
    {
        yield return new WaitForSeconds(1.2f);
        ObjectPooler.instance.DestroyGameObject(gameObject);
    }

    public override void UpdateState()
    {
        base.UpdateState();
        LookAtPlayer();
        RunAtPlayer();

        //if get Away,kill it
        if (GameManager.Instance.mPlayer != null &&
            Vector3.Distance(transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) > 50f)
        {
            ObjectPooler.instance.DestroyGameObject(gameObject);
        }
    }
    //Look Player
    void LookAtPlayer()
    {

        if (isDead)
        {
            return;
        }
        if (GameManager.Instance.mPlayer == null)
        {
            return;
        }
        if (Vector3.Distance(transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) < mLookAtArea)
        {
            Vector3 position = GameManager.Instance.mPlayer.transform.position;
            // Copying the zombie's own height keeps LookAt from tilting it up or down.
            position.y = transform.position.y;
            transform.LookAt(position);
        }
    }
    //Run to Player
    void RunAtPlayer()
    {
        // No movement happens while the game is not running or the revive prompt shows, and the
        // animator's Speed keeps its last value; LookAtPlayer still turns the zombie.
        if (GameManager.Instance.mGameState != GameState.GameRun)
        {
            return;
        }

        if (GameManager.Instance.isReviveShow)
        {
            return;
        }

        if (isDead || GameManager.Instance.mPlayer == null)
        {
            return;
        }
        if (Vector3.Distance(transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) < mLookAtArea )
        {

            Vector3 position = GameManager.Instance.mPlayer.transform.position;
            position.y = transform.position.y;
            transform.LookAt(position);
            // Moves speed units per second along the facing just set; for example, speed 1.5 at 60
            // fps covers 0.025 units per frame.
            transform.position += transform.forward * Time.deltaTime * speed;

            animator.SetFloat("Speed", speed);
        }
        else
        {
            // Speed 0 tells the animator the zombie is standing still.
            animator.SetFloat("Speed", 0);
        }
    }
}
