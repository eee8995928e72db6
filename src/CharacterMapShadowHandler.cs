/*
 * Greys the renderer's own material: every channel, alpha included, becomes 0.33 times the sum of
 * red, green and blue.
 */
using UnityEngine;

public class CharacterMapShadowHandler : CharacterMapMaterialHandler
{
    public override void SetLocked()
    {
        Color color = objectRenderer.material.color;
        float newValue = (color.r + color.g + color.b) * 0.33f;
        objectRenderer.material.color = new Color(newValue, newValue, newValue, newValue);
    }
}
