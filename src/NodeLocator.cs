/// <summary>
/// Names the locator nodes of a character prefab (CharacterLocatorNotifier).
/// </summary>
public enum NodeLocator
{
	RootNode,
	RegularMesh,
	SplitMesh,
	LeftSplitNode,
	RightSplitNode,
	EyeLocator,
	LeftFoot,
	RightFoot,
	LeftSplitFoot,
	RightSplitFoot,
	PlaneMesh,
	PlaneHead,
	PlaneFrown,
	BungleDoor,
	BungleMachine,
	BungleWheels,
	DummkopfsToaster,
	Cosmetics,
	Shadow
}
