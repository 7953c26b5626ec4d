using UnityEngine;

// Token: 0x02000146 RID: 326
public class Raycaster : MonoBehaviour
{
	// Token: 0x040008C4 RID: 2244
	public bool mRaycasting = true;
}
