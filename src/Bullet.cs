using UnityEngine;

/// <summary>
/// A shot fired by turrets, flying enemies and tanks (their mBullet prefabs). It flies along its
/// forward and is destroyed after mLifeTime or on hitting its target: an enemy's bullet hurts the
/// player, a tank's bullet (mHitDestructible) hits Destructibles.
/// Needs a trigger collider; a tank's bullet also needs a Rigidbody, since buildings have none.
/// </summary>
public class Bullet : MonoBehaviour
{
	public float mSpeed = 20f;
	public float mLifeTime = 3f;

	// Damage to the player from an enemy's bullet.
	public float mDamage = 5f;

	// Set on the tank's bullet: it hits Destructibles and leaves the player alone.
	public bool mHitDestructible = false;

	// Hit points taken from a Destructible.
	public int mHitPoints = 1;

	private float lifeTimer = 0;

	void Update()
	{
		transform.position += transform.forward * mSpeed * Time.deltaTime;

		lifeTimer += Time.deltaTime;
		if (lifeTimer >= mLifeTime)
		{
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (mHitDestructible)
		{
			Destructible lDestructible = other.GetComponent<Destructible>();
			if (lDestructible != null)
			{
				lDestructible.BulletHit(mHitPoints);
				Destroy(gameObject);
			}
		}
		else
		{
			PlayerCtrl lPlayer = other.GetComponent<PlayerCtrl>();
			if (lPlayer != null)
			{
				lPlayer.Hurt(mDamage);
				Destroy(gameObject);
			}
		}
	}
}
