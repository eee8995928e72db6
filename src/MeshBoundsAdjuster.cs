using UnityEngine;

/// <summary>
/// Mesh bounds adjuster override the mesh bounds to be custom: This is used in combination with a budget
/// mode to adjust a complex mesh that is critical to the game, e.g. an obstacle that is in transit, in such a
/// way that unity will still displace it in a mode that is performance constrained.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshBoundsAdjuster : MonoBehaviour {

	/// <summary>
	/// Negative components keep the mesh's own extents. Extents are half-sizes, so y = 100 gives a
	/// box 200 tall.
	/// </summary>
	[SerializeField] private Vector3 newBounds = new Vector3(-1.0f, 100.0f, -1.0f);

	void OnEnable()
	{
		MeshFilter bindFilter = GetComponent<MeshFilter>();
		if (bindFilter.sharedMesh)
		{
			Bounds bindBounds = bindFilter.sharedMesh.bounds;
			Vector3 bindExtends = bindBounds.extents;
			// We only adjust the values that are not negative
			if(newBounds.x >= 0.0f)
			{
				bindExtends.x = newBounds.x;
			}
			if(newBounds.y >= 0.0f)
			{
				bindExtends.y = newBounds.y;
			}
			if(newBounds.z >= 0.0f)
			{
				bindExtends.z = newBounds.z;
			}

			bindBounds.extents = bindExtends;
			// Changes the shared mesh, so every renderer using it gets these bounds. The center is
			// unchanged.
			bindFilter.sharedMesh.bounds = bindBounds;
		}
	}
}
