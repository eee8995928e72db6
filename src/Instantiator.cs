/*
 * Spawns twelve copies of the arc prefab at start, rotated about Y in 30-degree steps.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour
{
    public Transform arcPrefab;

    void Start()
    {
        for(int i = 0; i < 360; i += 30)
        {
            Transform trans = Instantiate(arcPrefab);
            trans.localEulerAngles = new Vector3(0f, i, 0f);
        }
    }
}
