/// <summary>
/// One character's row of Design/CSV/Characters/CharacterParams_SpaceDrift, read by
/// SpaceDriftMiniGame.ReadCSV.
/// </summary>
public class CharacterParams_SpaceDrift
{
	public string id;
	public float mass;
	public float drag;
	public float initialForceToApply;
	public float maxForceToApply;
	public float maxVelocity;
	public float helmetRemovedAllowance;

	/// <summary>
	/// Column order is id, mass, drag, initial force to apply, max force to apply, max velocity,
	/// helmet removed allowance. Numbers are read in the invariant culture.
	/// </summary>
	public CharacterParams_SpaceDrift(string[] _csvData)
	{
		int arrayIndex = 0;
		id = _csvData[arrayIndex++];

		mass = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
		drag = UnityUtil.ParseFloat(_csvData[arrayIndex++]);

		initialForceToApply = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
		maxForceToApply = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
		maxVelocity = UnityUtil.ParseFloat(_csvData[arrayIndex++]);

		helmetRemovedAllowance = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
	}
}
