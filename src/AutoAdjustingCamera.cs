using UnityEngine;

public class AutoAdjustingCamera : MonoBehaviour {
	public static AutoAdjustingCamera LastInstance { get; private set; }
	public enum CameraType {
		iPhoneCamera,
		iPadCamera
	}
	public CameraType PlatformCamera = CameraType.iPhoneCamera;
	private CameraType mPreviousCameraType = CameraType.iPhoneCamera;
	private void Awake() {
		LastInstance = this;
		mPreviousCameraType = PlatformCamera;
		AdjustCameraSettings();

		if(GraphicUtils.IsDirect3D) {
			// Shifts by half a unit in X and Y once, only at startup; layout switches later change
			// only the size, so the offset is never reapplied or doubled.
			camera.transform.Translate(0.5f, -0.5f, 0);
		}
	}
	
	private void SetupIPadCamera(){
		this.PlatformCamera = CameraType.iPadCamera;
	}

	private void SetupIPhoneCamera()
	{
		this.PlatformCamera = CameraType.iPhoneCamera;
	}

	private void Update() {
		// Recalculates only when the public field changed since the previous frame.
		if (PlatformCamera != mPreviousCameraType) {
			AdjustCameraSettings();
		}
		mPreviousCameraType = PlatformCamera;
	}

	private void AdjustCameraSettings() {
		Camera attachedCamera = camera;
		if (PlatformCamera == CameraType.iPhoneCamera) {
			// Orthographic size is half the view height, so 320 shows 640 units tall and 384 shows
			// 768.
			attachedCamera.orthographicSize = 320;
		}
		else {
			attachedCamera.orthographicSize = 384;
		}
	}
}
