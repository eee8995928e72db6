/*
 * Plays fixed UI sound names through AudioController, one public method per sound, plus Custom for
 * any name the caller passes.
 */
using UnityEngine;

public class UIAudioHandler : MonoBehaviour {

    public void Select() {
        AudioController.Play("UI_Select");
    }

    public void SelectCostume() {
        AudioController.Play("UI_Select_Costume");
    }

    public void Back() {
        AudioController.Play("UI_Back");
    }

    /// <summary>
    /// Tick plays the same UI_Select sound as Select, not a sound of its own.
    /// </summary>
    public void Tick() {
        AudioController.Play("UI_Select");
    }

    public void Tab() {
        AudioController.Play("UI_Tab");
    }

    public void TabMinor() {
        AudioController.Play("UI_Tab_Minor");
    }

    public void Custom(string audioToPlay) {
        AudioController.Play(audioToPlay);
    }

}
