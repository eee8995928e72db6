/*
 * Invokes onTrigger the first time a collider on the player layer or on layer 15 enters, then
 * stays latched. Exits from those layers invoke onTriggerExit only while latched. OnReset invokes
 * onReset and rearms the trigger only if it had fired.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class ObstacleTrigger : MonoBehaviour
{

    /// <summary>
    /// Causes a game event as a result of the player interacting with the trigger
    /// </summary>

    [SerializeField] public UnityEvent onTrigger;
    [SerializeField] private UnityEvent onTriggerExit;
    [SerializeField] private UnityEvent onReset;

    private bool hasTriggered;

    

    private void OnTriggerEnter ( Collider other )
    {
        if (!hasTriggered)
        {
            if (other.gameObject.layer == (int)Layer.Player || other.gameObject.layer == 15)
            {
                onTrigger.Invoke();
                hasTriggered = true;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (hasTriggered)
        {
            if (other.gameObject.layer == (int)Layer.Player || other.gameObject.layer == 15)
            {
                onTriggerExit.Invoke();
            }
        }
    }

    public void OnReset()
    {
        // A trigger that never fired stays silent on reset.
        if (hasTriggered)
        {
            onReset.Invoke();
            hasTriggered = false;
        }
    }
		
}
