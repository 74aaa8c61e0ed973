/// <summary>
/// Local axis that RotateSelf turns about.
/// </summary>
public enum RotAxis
{
	AxisX,
	AxisY,
	AxisZ,
}
