/// <summary>
/// Which light group GameManager.SwitchOnGameLight turns on.
/// </summary>
public enum GameLightType
{
	TypeMenu,
	TypeCharacter,
	TypeGacha,
	TypeGame,
	TypeBall,
}
