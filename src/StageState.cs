/// <summary>
/// Sent as the byte after the node in a PvE start request (the floor).
/// </summary>
public enum StageState
{
	/// <summary>
	/// A plain start, not a sweep: floor 1, the first floor, where the formation is checked.
	/// </summary>
	SweepNone = 1,
}
