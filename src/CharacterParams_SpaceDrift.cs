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
	/// helmet removed allowance. float.Parse follows the current culture.
	/// </summary>
	public CharacterParams_SpaceDrift(string[] _csvData)
	{
		int arrayIndex = 0;
		id = _csvData[arrayIndex++];

		mass = float.Parse(_csvData[arrayIndex++]);
		drag = float.Parse(_csvData[arrayIndex++]);

		initialForceToApply = float.Parse(_csvData[arrayIndex++]);
		maxForceToApply = float.Parse(_csvData[arrayIndex++]);
		maxVelocity = float.Parse(_csvData[arrayIndex++]);

		helmetRemovedAllowance = float.Parse(_csvData[arrayIndex++]);
	}
}
