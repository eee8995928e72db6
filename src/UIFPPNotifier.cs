using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------
/// <summary>
/// Used on GameObjects to facilitate direct communication with the UIManager.
/// </summary>
public class UIFPPNotifier : MonoBehaviour
{
    [SerializeField]
    private Text countdownText;

    //----------------------------------------------------------------------
    /// <summary>
    /// Basic function to trigger a function against the UIManager.
    /// </summary>
    public void Purchase()
    {
        ManagersMaster.FPPManager.Purchase();
    }

    private void Update()
    {
        // The text field is optional; when it is set, it refreshes every frame with the offer's
        // time left.
        if(countdownText)
            countdownText.text = ManagersMaster.FPPManager.FPPTimeFormatted();
    }
}
