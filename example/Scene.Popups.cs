// The popups of the scene: one PopupWindowContainer a popup id under the Popups panel, each with its texts and a
// Confirm and a Cancel button wired to PopupWindowUI.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Each popup id gets one container, found by the id's name under the panel. The container is
    /// switched off, and its title, message and image are filled in. Both its buttons call the same
    /// panel's OnConfirm and OnCancel.
    /// </summary>
    static void BuildPopups(PopupWindowUI _popups)
    {
        foreach (PopupWindowContainer.PopupIDs id in Enum.GetValues(typeof(PopupWindowContainer.PopupIDs)))
        {
            // None and any id whose name starts with NOT_USED get no container, so no child by
            // those names is looked up.
            if (id == PopupWindowContainer.PopupIDs.None || id.ToString().StartsWith("NOT_USED"))
            {
                continue;
            }
            PopupWindowContainer container = Child<PopupWindowContainer>(_popups.transform, id.ToString());
            container.gameObject.SetActive(false);
            container.popupId = id;
            container.titleText = Child<Text>(container.transform, "Title");
            container.messageText = Child<Text>(container.transform, "Message");
            container.largeImage = Child<Image>(container.transform, "Image");
            Button confirm = Child<Button>(container.transform, "Confirm");
            // Each button's label is a child named Label under that button, not under the
            // container.
            container.confirmButtonText = Child<Text>(confirm.transform, "Label");
            container.confirmButtonText.text = "OK";
            confirm.onClick.AddListener(_popups.OnConfirm);
            Button cancel = Child<Button>(container.transform, "Cancel");
            container.cancelButtonText = Child<Text>(cancel.transform, "Label");
            container.cancelButtonText.text = "Cancel";
            cancel.onClick.AddListener(_popups.OnCancel);
            // Only the cancel button's object is stored on the container; the confirm button keeps
            // just its label and listener.
            container.cancelButton = cancel.gameObject;
        }
    }
}
