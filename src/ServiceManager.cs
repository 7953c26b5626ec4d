/*
 * A single MonoBehaviour forwards Unity's per-frame Update and scene-load callbacks to the static
 * and singleton managers in a fixed order. In Update, ObjectiveManager runs before
 * RayCasterManager, so a completion detected in a frame turns off raycasting at the end of that
 * same frame. On each load every listed manager resets before the scenario is activated.
 * OnConfigLoaded initializes the resource GUI and then lets ObjectiveManager start evaluating.
 */
using UnityEngine;
public class ServiceManager : MonoBehaviour
{

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void Update()
    {
        ScenarioManager.Update();
        BuildingManager.Instance().Update();
        CharacterManager.Instance().Update();
        ObjectiveManager.Update();
        ZManager.Update();
        RayCasterManager.Instance().Update();
        EclipseHandler.Instance().Update();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnLevelWasLoaded(int level)
    {
        ScenarioManager.OnLevelWasLoaded(level);
        RouteEngine.OnLevelWasLoaded(level);
        CharacterManager.OnLevelWasLoaded(level);
        ObjectiveManager.OnLevelWasLoaded(level);
        BuildingManager.OnLevelWasLoaded(level);
        ZManager.OnLevelWasLoaded(level);
        SpriteSet.OnLevelWasLoaded(level);
        RayCasterManager.OnLevelWasLoaded(level);
        AudioManager.OnLevelWasLoaded(level);
        EclipseHandler.OnLevelWasLoaded(level);
        PauseManager.OnLevelWasLoaded(level);
        // Activation comes last, after ScenarioManager and the other managers have reset for the
        // new scene.
        ScenarioManager.ActivateScenario();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnConfigLoaded()
    {
        var resourceGUI = (GameObject.Find("ResourceGUI")).GetComponent<ResourceGUI>();
        resourceGUI.Init();
        // Until this runs, ObjectiveManager.Update returns without checking objectives.
        ObjectiveManager.Init();
    }

}
