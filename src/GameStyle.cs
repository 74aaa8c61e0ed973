/// <summary>
/// Look of the ground tiles. The first three are playable (GameManager picks one of them at
/// random); StyleDebug is for testing.
/// </summary>
public enum GameStyle
{
	StyleGrass,
	StyleDesert,
	StyleDark,
	StyleDebug,
}
