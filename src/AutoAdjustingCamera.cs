using UnityEngine;

public class AutoAdjustingCamera : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it holds whichever instance woke most recently.
	/// </summary>
	public static AutoAdjustingCamera LastInstance { get; private set; }
	public enum CameraType {
		iPhoneCamera,
		iPadCamera,
		PC,
		OuyaCamera,
		// Layout names for the two cameras this build sets up.
		SD = iPhoneCamera,
		Phone = iPhoneCamera,
		Mobile = iPhoneCamera,
		Tablet = iPadCamera
	}
	public static class Dimensions {
		public const CameraType Landscape_iPad = CameraType.iPadCamera;
	}
	public static class PlatformCameraTypes {
		public const CameraType OuyaCamera = CameraType.OuyaCamera;
	}
	public static class PlatformCameraType {
		public const CameraType Mobile = CameraType.Mobile;
	}
	public static class Platform {
		public const CameraType PC = CameraType.PC;
	}
	/// <summary>
	/// Can be changed at runtime; Update applies the change on the next frame.
	/// </summary>
	public CameraType PlatformCamera = CameraType.iPhoneCamera;
	private CameraType mPreviousCameraType = CameraType.iPhoneCamera;
	private void Awake() {
		LastInstance = this;
		// Seeding the previous value first keeps Update from adjusting again on the first frame.
		mPreviousCameraType = PlatformCamera;
		AdjustCameraSettings();

		// The shift runs only once here, not in AdjustCameraSettings, so later size changes don't
		// stack it.
		if(GraphicUtils.IsDirect3D) {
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
		// Adjusts only when the type changed since last frame.
		if (PlatformCamera != mPreviousCameraType) {
			AdjustCameraSettings();
		}
		mPreviousCameraType = PlatformCamera;
	}

	private void AdjustCameraSettings() {
		Camera attachedCamera = camera;
		// SD, Phone and Mobile share iPhoneCamera's value and get 320. iPadCamera, PC and
		// OuyaCamera get 384, so the view is 768 units tall.
		if (PlatformCamera == CameraType.iPhoneCamera) {
			attachedCamera.orthographicSize = 320;
		}
		else {
			attachedCamera.orthographicSize = 384;
		}
	}
}
