/*
 * Stacks the UI module's camera onto this GameObject's camera at Awake, so UI draws over that
 * camera's view.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace alviRa.Unity.Modules.UI.URP {
	[RequireComponent(typeof(Camera))]
	public class UICameraHost : MonoBehaviour {
		public Camera hostCamera { get; private set; }
		void Awake() {
			hostCamera = GetComponent<Camera>();
			// Before the runtime is initialized no module exists yet, so the camera is left
			// unstacked.
			if (!Runtime.initialized) return;
			hostCamera.GetUniversalAdditionalCameraData().cameraStack.Add(Runtime.GetModule<UIModuleBase>().uiCamera);
		}
	}
}
