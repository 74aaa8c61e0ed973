using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's tables. GameManager reads the player levels from playerLevelConfig; the scene loads
/// them with Load from Resources/PlayerLevelConfig.txt.
/// </summary>
[System.Serializable]
public class GameConfig
{
	public PlayerLevelConfig playerLevelConfig;

	/// <summary>
	/// Reads the level table: one line per level, "level_target,level_addcoin". Blank lines are
	/// skipped; line n is level n.
	/// </summary>
	public static GameConfig Load(string path)
	{
		List<PlayerLevelConfigItem> lItems = new List<PlayerLevelConfigItem>();

		foreach (string lLine in File.ReadAllLines(path))
		{
			if (lLine.Trim().Length == 0)
				continue;

			string[] lParts = lLine.Split(',');
			PlayerLevelConfigItem lItem = new PlayerLevelConfigItem();
			lItem.level_target = int.Parse(lParts[0].Trim(), CultureInfo.InvariantCulture);
			lItem.level_addcoin = int.Parse(lParts[1].Trim(), CultureInfo.InvariantCulture);
			lItems.Add(lItem);
		}

		GameConfig lConfig = new GameConfig();
		lConfig.playerLevelConfig = new PlayerLevelConfig();
		lConfig.playerLevelConfig.bundles = lItems.ToArray();

		Debug.Log("[GameConfig] " + lItems.Count + " player levels loaded");
		return lConfig;
	}
}
