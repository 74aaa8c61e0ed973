/// <summary>
/// One player level.
/// </summary>
[System.Serializable]
public class PlayerLevelConfigItem
{
	// Score that wins this level.
	public int level_target;

	// Keys paid on reaching the next level.
	public int level_addcoin;
}
