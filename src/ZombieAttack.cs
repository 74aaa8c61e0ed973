/*
 * Bites the player on trigger entry, at most once per the parent zombie's sourceRateOfFire
 * seconds, playing its attack animation and dealing its damage.
 */
using UnityEngine;

public class ZombieAttack : MonoBehaviour {

    public Zombie zombieParent; //Reference Zombie Data    
    float cooldown = 0;       //Seconds until the next bite

    void Start () {
        
    }
	
	void Update () {

        if (zombieParent.isDead)
        {
            return;
        }

        // Clamping at zero lets the exact zero test in OnTriggerEnter pass.
        cooldown = Mathf.Max(0, cooldown - Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            if (!zombieParent.isDead && cooldown == 0)
            {
                cooldown = zombieParent.sourceRateOfFire;
                zombieParent.animator.SetTrigger("Attack");
                GameManager.Instance.GetPlayerCtrl().Hurt(zombieParent.mAttackDamage, false); 
            }
        }
    }
}
