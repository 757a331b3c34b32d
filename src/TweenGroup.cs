/// <summary>
/// Tween groups set on tweens in the prefabs; a tween's tweenGroup is compared with these.
/// </summary>
public enum TweenGroup
{
	/// <summary>
	/// The drop tween on a chest's dropped item. Doors use 0 and 1, the report stars 10.
	/// </summary>
	掉落物 = 2,
}
