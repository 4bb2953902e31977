/// <summary>
/// Enumerates release stages in order, from none and local to final.
/// </summary>
public enum DevelopmentStage
{
	None,
	Local,
	Alpha,
	Beta,
	RC,
	Final,
}
