/*
 * Shows or hides the help panel at launch from the saved LaunchShowHelp preference, and sets the
 * toggle to match. The panel is shown when the key is absent or holds any value other than 0.
 * SetToggle stores 1 or 0 for the next launch.
 */
using UnityEngine;
using UnityEngine.UI;

public class SteupShowHelp : MonoBehaviour
{
    public GameObject HelpPanel;
    public Toggle toggle;

    void Awake()
    {
        if (PlayerPrefs.HasKey("LaunchShowHelp"))
        {
            if (PlayerPrefs.GetInt("LaunchShowHelp") == 0)
            {
                HelpPanel.SetActive(false);
                toggle.isOn = false;
            }
            else
            {
                HelpPanel.SetActive(true);
                toggle.isOn = true;
            }
        }
        else
        {
            HelpPanel.SetActive(true);
            toggle.isOn = true;
        }
    }

    public void SetToggle (bool isOn)
    {
        if (isOn)
        {
            PlayerPrefs.SetInt("LaunchShowHelp",1);
        }
        else
        {
            PlayerPrefs.SetInt("LaunchShowHelp",0);
        }
    }

}
