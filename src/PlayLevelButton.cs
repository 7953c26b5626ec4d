using UnityEngine;

/// <summary>
/// Play button that forwards the click to the level button selected last.
/// </summary>
[RequireComponent(typeof(Button))]
public class PlayLevelButton : MonoBehaviour
{
    GameObject selectedButton;

	void OnButtonClicked()
	{
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.PlayClicked());
        // Nothing is forwarded if no RadioButtonIsSelected message has arrived yet, because selectedButton
        // is still null.
        if (selectedButton != null)
            selectedButton.SendMessage("OnButtonClicked");
	}

    void RadioButtonIsSelected(System.Object obj)
    {
        selectedButton = (obj as RadioButton).gameObject;
    }
}
