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
        // This throws if no RadioButtonIsSelected message has arrived yet, because selectedButton
        // is still null.
        selectedButton.SendMessage("OnButtonClicked");
	}

    void RadioButtonIsSelected(System.Object obj)
    {
        selectedButton = (obj as RadioButton).gameObject;
    }
}
