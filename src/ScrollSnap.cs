using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drags the content of a horizontal ScrollRect with a press that starts on it, snaps it to whole
/// steps once let go, and reports the index that is centred whenever it changes.
/// </summary>
public class ScrollSnap : MonoBehaviour
{
	public ScrollRect rect;

	/// <summary>
	/// Steps per second at which a released scroll settles.
	/// </summary>
	[SerializeField] private float snapSpeed = 4f;

	private float step;
	private int maxIndex;
	private int currentIndex = -1;
	private Action<int> onIndexChanged;
	private bool dragging;
	private float lastPointerX;

	public void Init(float _contentWidth, float _step, int _maxIndex, Action<int> _onIndexChanged)
	{
		step = _step;
		maxIndex = _maxIndex;
		onIndexChanged = _onIndexChanged;
		currentIndex = -1;

		RectTransform content = rect.content;
		content.sizeDelta = new Vector2(_contentWidth, content.sizeDelta.y);
	}

	/// <summary>
	/// Jumps straight to the index and reports it, even when it is the current one.
	/// </summary>
	public void SetScrollPos(int _index)
	{
		int index = Mathf.Clamp(_index, 0, Mathf.Max(0, maxIndex));

		dragging = false;
		rect.velocity = Vector2.zero;
		SetContentX(-index * step);

		currentIndex = index;
		onIndexChanged(index);
	}

	private void Update()
	{
		if (step <= 0f || onIndexChanged == null)
		{
			return;
		}

		UpdateDrag();

		float x = rect.content.anchoredPosition.x;
		int index = Mathf.Clamp(Mathf.RoundToInt(-x / step), 0, Mathf.Max(0, maxIndex));

		if (!dragging)
		{
			SetContentX(Mathf.MoveTowards(x, -index * step, snapSpeed * step * Time.unscaledDeltaTime));
		}

		if (index != currentIndex)
		{
			currentIndex = index;
			onIndexChanged(index);
		}
	}

	private void UpdateDrag()
	{
		float pointerX = InputUtil.MousePosition().x;

		if (InputUtil.MousePressed())
		{
			dragging = rect.enabled && IsOverRect(InputUtil.MousePosition());
			lastPointerX = pointerX;
		}
		else if (!InputUtil.IsMouseDown())
		{
			dragging = false;
		}

		if (dragging)
		{
			float scale = rect.content.lossyScale.x;
			rect.velocity = Vector2.zero;
			SetContentX(rect.content.anchoredPosition.x + (pointerX - lastPointerX) / (scale != 0f ? scale : 1f));
		}

		lastPointerX = pointerX;
	}

	private bool IsOverRect(Vector2 _screenPos)
	{
		RectTransform area = rect.transform as RectTransform;
		Rect local = area.rect;
		Vector3 scale = area.lossyScale;
		Vector3 position = area.position;

		return new Rect(position.x + local.x * scale.x, position.y + local.y * scale.y, local.width * scale.x, local.height * scale.y).Contains(_screenPos);
	}

	private void SetContentX(float _x)
	{
		Vector2 position = rect.content.anchoredPosition;
		position.x = _x;
		rect.content.anchoredPosition = position;
	}
}
