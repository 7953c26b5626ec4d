/*
 * Receives OnUnselect from the required RadioButtonGroupUnselector on the same object and empties
 * the text of the labels on the objects named BottomTextTitle and BottomText.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

[RequireComponent(typeof(RadioButtonGroupUnselector))]
public class TrophyRoomClearText : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Calls by name")]
    public void OnUnselect()
    {
        GameObject.Find("BottomTextTitle").GetComponent<TextLabel>().Text = string.Empty;
        GameObject.Find("BottomText").GetComponent<TextLabel>().Text = string.Empty;
    }
}
