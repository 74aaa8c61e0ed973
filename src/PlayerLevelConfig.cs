/// <summary>
/// Player levels in order: bundles[i] is level i + 1.
/// </summary>
[System.Serializable]
public class PlayerLevelConfig
{
	public PlayerLevelConfigItem[] bundles;
}
