/*
 * Once base setup finishes, turns the UI camera into a URP overlay camera so base cameras can
 * stack it.
 */
using System.Threading.Tasks;
using UnityEngine.Rendering.Universal;

namespace alviRa.Unity.Modules.UI.URP {
	public abstract class URPUIModule : UIModuleBase {
		protected override async Task Initialize() {
			await base.Initialize();
			uiCamera.GetUniversalAdditionalCameraData().renderType = CameraRenderType.Overlay;
		}
	}
}
