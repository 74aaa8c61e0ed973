using UnityEngine;

public class ZombieSpawner : MonoBehaviour {

    public GameObject[] Objectman;                  //All Zombies (normal zombies) which could be Spawned    
    public GameObject[] ObjectBigMan;                //All Zombies (Big Zombies) which could be Spawned

    public string[] ObjectManName;               //Zombies's name which could be Spawned
    public string[] ObjectBigManName;            //Big Zombies's name which could be Spawned

    public float TimeSpawn = 0.1f;               //Time Spawns one zombie
    public int MaxObject = 10;                  //The Max number of Zombies allowed to exist in the game world    

    float lastSpawnTime;                              //Spawning cd record

    int indexSpawn;                             //Zombie's id which will be spawned

    int ObjectsNumber;                          //Record Zombie Numbers in the game world at present

    private int mSpwanLength = 40;

# region ##### INI

    void Start () {
        indexSpawn = Random.Range(0, Objectman.Length);
        lastSpawnTime = Time.time;
        // Start replaces the inspector values. The division is integer, so level 25 gives a base
        // of 6.
        TimeSpawn = 1.2f;
        MaxObject = 4 + GameManager.PlayerLevel / 10;       //Adjustment
    }

#endregion

    void Update () {

        if (GameManager.Instance.mGameState != GameState.GameRun)
        {
            return;
        }

        if (GameManager.Instance.isReviveShow)
        {
            return;
        }

        // Spawns only when the player is within 40 units of this spawner.
        if (GameManager.Instance.mPlayer == null ||
            Vector3.Distance(transform.position, GameManager.Instance.mPlayer.gameObject.transform.position) > mSpwanLength )
        {
            return;
        }

        // indexSpawn is picked ahead of time, so this check covers the next normal zombie.
        if (Objectman[indexSpawn] == null)  //if Null,jump out of Update()
        {
            return;
        }

        #region ##### Spawn a zombie

        // The cap rises by one per 100 score; a base of 6 at score 250 allows 8. ObjectsNumber
        // counts every spawn and is not lowered when a zombie dies.
        if ( (ObjectsNumber < MaxObject + (GameManager.Score / 100 ))&& (Time.time > lastSpawnTime + TimeSpawn) )
        {
            lastSpawnTime = Time.time;                                        //Record spawning timestamp
            GameObject zombie =null;

            //The width of spawning is a square shape
            Vector3 spawnPosition = DetectGround(
                transform.position + 
                new Vector3 (                    
                    Random.Range(-(int)transform.localScale.x, (int)transform.localScale.x), 0,
                    Random.Range((int)-transform.localScale.z, (int)transform.localScale.z))
                    );   

			// Big zombies appear only above score 60, with chance PlayerLevel/120; level 30 gives
			// 25 percent.
			if (GameManager.Score>60 && Random.Range (0, 120) <GameManager.PlayerLevel) {
					// The pool is looked up by prefab name, so the pool must hold an entry with
					// that name.
					zombie = ObjectPooler.instance.GetPooledGameObject (ObjectBigMan [Random.Range (0, ObjectBigMan.Length)].name); //Spawn a zombie
					zombie.transform.position = spawnPosition;                                          //Spawning position
					zombie.transform.localScale = Vector3.one;                                                //default scale
					zombie.transform.rotation = Quaternion.identity;                                          //default rotation
			} else {
					zombie = ObjectPooler.instance.GetPooledGameObject (Objectman [indexSpawn].name); //Spawn a zombie
					zombie.transform.position = spawnPosition;                                          //Spawning position
					zombie.transform.localScale = Vector3.one;                                                //default scale
					zombie.transform.rotation = Quaternion.identity;                                          //default rotation
			}

            indexSpawn = Random.Range(0, Objectman.Length);                 //Spawn a zombie every time by random
            ObjectsNumber += 1;                                             //Record the number of zombie in the game world
        }
        #endregion
    }

    void OnDrawGizmos()
    {
    }

    Vector3 DetectGround(Vector3 position)
    {
        RaycastHit hit;
        // Casts 1000 units straight down; on a miss the position is kept at spawner height.
        if (Physics.Raycast(position, -Vector3.up, out hit, 1000))
        {
            return hit.point;
        }
        return position;
    }
}
