/*
 * Shows the tutorial panel mapped to the given mini game type and hides every other mapped panel.
 */
using UnityEngine;

public class UIGameTutorials : MonoBehaviour 
{
    [System.Serializable]
    public struct PanelMapper
    {
        public MiniGameType miniGame;
        public GameObject panel;
    }

    [SerializeField]
    PanelMapper[] panels;
   
    public  void EnableScreen(MiniGameType _miniGame)
    {
        for (int i = 0; i < panels.Length; ++i)
        {
            panels[i].panel.SetActive(panels[i].miniGame == _miniGame);
        }
    }
}
