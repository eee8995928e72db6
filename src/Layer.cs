/// <summary>
/// The physics layers the code tests, by layer number.
/// </summary>
public enum Layer
{
	// Each value is the layer index that GameObject.layer holds; "Collidable" is also found by name.
	Player = 8,
	Obstacle = 9,
	Pickup = 10,
	ObstacleTrigger = 11,
	Collidable = 12,
	Ground = 13
}
