using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one popup at a time and queues the others until the shown one is confirmed or cancelled,
/// or while popups are blocked. A container's confirm and cancel buttons call OnConfirm and
/// OnCancel.
/// </summary>
public abstract class PopupMessageBase : MonoBehaviour
{
	/// <summary>
	/// Empty texts and a null image keep what the container's prefab shows.
	/// </summary>
	[Serializable]
	public class PopupInfo
	{
		public string title;
		public Sprite image;
		public string message;
		public string confirmButtonText;
		public PopupWindowContainer.PopupIDs popupId;
		public string cancelButtonText;

		[NonSerialized]
		public Action confirmCallback;
		[NonSerialized]
		public Action cancelCallback;

		public PopupInfo(string _title, Sprite _image, string _message, string _confirmButtonText, PopupWindowContainer.PopupIDs _popupId, string _cancelButtonText = "", Action _confirmCallback = null, Action _cancelCallback = null)
		{
			title = _title;
			image = _image;
			message = _message;
			confirmButtonText = _confirmButtonText;
			popupId = _popupId;
			cancelButtonText = _cancelButtonText;
			confirmCallback = _confirmCallback;
			cancelCallback = _cancelCallback;
		}
	}

	#region Private variables
	private Queue<PopupInfo> queue = new Queue<PopupInfo>();
	private PopupInfo current;
	private bool blocked;
	#endregion

	#region Public methods
	/// <summary>
	/// A popup with PopupIDs.None is ignored.
	/// </summary>
	public void PopupOrQueue(PopupInfo _info)
	{
		if (_info.popupId == PopupWindowContainer.PopupIDs.None)
		{
			return;
		}

		if (blocked || IsShowing())
		{
			queue.Enqueue(_info);
		}
		else
		{
			Display(_info);
		}
	}

	/// <summary>
	/// Shows the container with the texts its prefab holds.
	/// </summary>
	public void PopupOrQueue(PopupWindowContainer.PopupIDs _popupId)
	{
		PopupOrQueue(new PopupInfo(string.Empty, null, string.Empty, string.Empty, _popupId));
	}

	/// <summary>
	/// A popup already shown stays; the queued ones wait until popups are unblocked.
	/// </summary>
	public void BlockPopups(bool _block)
	{
		blocked = _block;
		if (!blocked && !IsShowing())
		{
			ShowNext();
		}
	}

	public void OnConfirm()
	{
		Close(current != null ? current.confirmCallback : null);
	}

	public void OnCancel()
	{
		Close(current != null ? current.cancelCallback : null);
	}
	#endregion

	#region Protected methods
	protected abstract PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId);

	protected abstract void Show();

	protected abstract void Hide();

	protected abstract bool IsShowing();
	#endregion

	#region Private methods
	private void Display(PopupInfo _info)
	{
		current = _info;
		Show();
		PopupWindowContainer container = ShowContainer(_info.popupId);

		if (container.titleText && !string.IsNullOrEmpty(_info.title))
		{
			container.titleText.text = _info.title;
		}
		if (container.messageText)
		{
			container.messageString = _info.message;
			container.UpdateText();
		}
		if (container.largeImage && _info.image)
		{
			container.largeImage.sprite = _info.image;
		}
		if (container.confirmButtonText && !string.IsNullOrEmpty(_info.confirmButtonText))
		{
			container.confirmButtonText.text = _info.confirmButtonText;
		}
		if (container.cancelButtonText && !string.IsNullOrEmpty(_info.cancelButtonText))
		{
			container.cancelButtonText.text = _info.cancelButtonText;
		}
		if (container.cancelButton)
		{
			container.cancelButton.SetActive(!string.IsNullOrEmpty(_info.cancelButtonText) || _info.cancelCallback != null);
		}
	}

	/// <summary>
	/// The callback runs while the popup is still up, so a popup it asks for is queued and shown
	/// next.
	/// </summary>
	private void Close(Action _callback)
	{
		if (_callback != null)
		{
			_callback();
		}
		ShowNext();
	}

	private void ShowNext()
	{
		if (!blocked && queue.Count > 0)
		{
			Display(queue.Dequeue());
		}
		else
		{
			current = null;
			Hide();
		}
	}
	#endregion
}
