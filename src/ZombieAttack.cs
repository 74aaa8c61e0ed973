using UnityEngine;

public class ZombieAttack : MonoBehaviour {

    public Zombie zombieParent; //Reference Zombie Data    
    float rateOfFire = 0;       //Attack Speed

    void Start () {
        
    }
	
	void Update () {

        if (zombieParent.isDead)
        {
            return;
        }

        // Counts the cooldown down to zero; it is paused while the zombie is dead.
        rateOfFire = Mathf.Max(0, rateOfFire - Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            // Hits only when the cooldown has reached 0, then waits sourceRateOfFire seconds
            // before the next hit.
            if (!zombieParent.isDead && rateOfFire == 0)
            {
                rateOfFire = zombieParent.sourceRateOfFire;
                zombieParent.animator.SetTrigger("Attack");
                GameManager.Instance.GetPlayerCtrl().Hurt(zombieParent.mAttackDamage, false); 
            }
        }
    }
}
