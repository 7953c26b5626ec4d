/*
 * Forwards a button click to ScenarioManager so the running scenario is skipped.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SkipScript : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        ScenarioManager.SkipScenario();
    }
}
