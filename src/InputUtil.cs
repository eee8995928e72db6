using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The primary pointer: the left mouse button, or the first touch, which Unity reports as the mouse.
/// </summary>
public static class InputUtil
{
	public static Vector2 MousePosition()
	{
		return Input.mousePosition;
	}

	/// <summary>
	/// True only on the frame the pointer goes down.
	/// </summary>
	public static bool MousePressed()
	{
		return Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// True only on the frame the pointer comes up.
	/// </summary>
	public static bool MouseReleased()
	{
		return Input.GetMouseButtonUp(0);
	}

	public static bool IsMouseDown()
	{
		return Input.GetMouseButton(0);
	}

	/// <summary>
	/// True while the pointer stays down after the frame it was pressed.
	/// </summary>
	public static bool MouseDrag()
	{
		return Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// True when the pointer is not over a UI element.
	/// </summary>
	public static bool IsWorldHovered()
	{
		return EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject();
	}
}
