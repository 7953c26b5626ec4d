// Stands in for the ScreenWipe camera cross-fade image effect that CrossFadePro.cs drives.
using System.Collections;
using UnityEngine;

/// <summary>
/// Nothing is drawn, so there is no fade to render: the cross-fade swaps the two cameras once its
/// time is over.
/// </summary>
public class ScreenWipe
{
	public void InitCam()
	{
	}

	public void Update()
	{
	}

	public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time)
	{
		yield return new WaitForSeconds(time);
		cam1.enabled = false;
		cam2.enabled = true;
	}
}
