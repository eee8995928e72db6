/*
 * Places a pair of flags under a locator and judges passing through them: Init sets the gap and
 * lays out the flags and trigger, Collect asks the ski minigame whether the gate was collected and
 * fires the success or failure event, and ResetTrigger rearms the trigger before reuse.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkiAdventureFlags : MonoBehaviour
{
    private float distance = 0;

    [SerializeField]
    private Transform leftFlag = null;

    [SerializeField]
    private Transform rightFlag = null;

    [SerializeField]
    private BoxCollider trigger = null;

    [SerializeField]
    private UnityEvent onSuccess;

    [SerializeField]
    private UnityEvent onFailure;

    public void Init( float _distance, Transform _parent)
    {
        transform.SetParent( _parent, false);
        distance = _distance;
        UpdatePositions();
    }

    public void Collect()
    {
        // The minigame receives the gate centre and half the gap.
        if ( (ManagersMaster.MinigameManager.CurrentMiniGame as SkiAdventureMiniGame).CollectFlags( transform.position, distance * 0.5f))
        {
            onSuccess.Invoke();
            AudioController.Play( "Ski_Combo");
        }
        else
        {
            onFailure.Invoke();
        }
    }

    public void ResetTrigger()
    {
        trigger.GetComponent<ObstacleTrigger>().OnReset();
    }

    private void UpdatePositions()
    {
        // Layout is skipped if any of the three references is unassigned.
        if (leftFlag && rightFlag && trigger)
        {
            leftFlag.localPosition = new Vector3(distance * -0.5f, 0f, 0f);
            rightFlag.localPosition = new Vector3(distance * 0.5f, 0f, 0f);
            trigger.transform.position = transform.position;
            // With distance 4 the flags sit at -2 and 2 and the trigger's x size becomes 40.
            trigger.size = new Vector3( distance * 10, trigger.size.y, trigger.size.z);
        }
    }
}
