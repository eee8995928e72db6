// Stand-in for the Dynamic Bone asset's DynamicBone: a behaviour the game only turns on and off; no bone moves.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
