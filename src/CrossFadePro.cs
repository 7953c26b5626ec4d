/*
 * Cross-fades between camera1 and camera2 via a ScreenWipe ticked every frame, reversing direction
 * on each call.
 */
using UnityEngine;
using System.Collections;

public class CrossFadePro : MonoBehaviour{
	public Camera camera1;
	public Camera camera2;
	public float fadeTime = 5f;
	bool inProgress;
	bool swap;
	ScreenWipe instance = new ScreenWipe();	
	
	void Start() {
		instance.InitCam ();	
	}

	void Update() {
		instance.Update();
	}

	public void DoCrossFade(){
		StartCoroutine(DoFade());
	}
	public IEnumerator DoFade(){
		// Requests during a running fade are dropped, keeping swap in step.
		if(inProgress)
			yield break;
		inProgress = true;
		swap = !swap;
		yield return StartCoroutine(instance.CrossFadePro(swap ? camera1 : camera2, swap ? camera2 : camera1, fadeTime));
		inProgress = false;
	}

}
