/// <summary>
/// Sound effects that SoundManager.PlaySoundByType plays.
/// </summary>
public enum GameSoundType
{
	PickUpCoin,
	PickUpHealth,
	PickUpPower,
	EnemyDie,
	BigEnemyDie,
	UIGachaResult,
	UIGetWing,
	UIOpenGift,
	UIBanner,
	ClickButton,
	PlayerDie,
	UIButtonWrong,
	UIScrollTap,
	GaChaButton,
	GachaWheel,
	GachaEnd,
	LevelProgress,
	LevelUp,
}
