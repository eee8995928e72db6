using UnityEngine.UI;

/// <summary>
/// The Button of ad and purchase buttons, whose onClick the scene wires to their action.
/// </summary>
public class DynamicButton : Button
{
}
