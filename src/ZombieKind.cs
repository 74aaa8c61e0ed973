/// <summary>
/// Kind of zombie. Only the big kind vibrates the phone when it dies.
/// </summary>
public enum ZombieKind
{
	ZombieNormal,
	ZombieBig,
}
