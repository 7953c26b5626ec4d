using UnityEngine;

public class LoadingScreenPart2 : MonoBehaviour {
	// Use this for initialization
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Polls every frame until the bundle is ready, then spawns the prefab once and removes
		// this component so it does not spawn again.
		if (AssetLoader.IsAssetBundleDoneLoading)
		{
			Debug.Log("Loading Test Level");
			
			Instantiate(AssetLoader.Load<GameObject>("IAmAPrefab"));
			Destroy(this);
		}
	}
}
