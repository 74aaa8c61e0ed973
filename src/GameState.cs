/// <summary>
/// Phase of the current run: ready in the menu, running, or failed (ended).
/// </summary>
public enum GameState
{
	GameReady,
	GameRun,
	GameFail,
}
