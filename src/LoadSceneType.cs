/// <summary>
/// What follows the next load of the scene: the menu, a new run, the car garage or the ball garage.
/// </summary>
public enum LoadSceneType
{
	TypeHome,
	TypeRefresh,
	TypeNewCar,
	TypeNewBall,
}
