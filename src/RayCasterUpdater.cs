/*
 * Forwards Unity's per-frame Update to the RayCasterManager singleton, once per frame for each
 * active instance of this component.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class RayCasterUpdater : MonoBehaviour 
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Unity calls this method")]
    void Update()
    {
        RayCasterManager.Instance().Update();
    }
}
