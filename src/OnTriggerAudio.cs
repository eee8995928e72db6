/*
 * Starts or stops a sound through AudioController, with its name passed on each call.
 */
using UnityEngine;

public class OnTriggerAudio : MonoBehaviour {

    public void TriggerAudio(string audioToPlay){
        AudioController.Play(audioToPlay);
    }

    public void StopAudio(string audioToPlay) {
        AudioController.Stop(audioToPlay);
    }

}
