/*
 * When MaintenanceModel.isClosed is true, plays the music whose name the model itself supplies;
 * otherwise the music is left alone. A missing clip is skipped without logging.
 */
using UnityEngine;

public class MaintenancePage : PageRoot {

	#region event_methods
	#endregion

	protected override void onOpen(params object[] parameters) {
		if( Singleton<DataBase>.Instance.GetModel<MaintenanceModel>().isClosed == true ) {
			AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", Singleton<DataBase>.Instance.GetModel <MaintenanceModel>().bgm);
			if( clip != null ){
				SoundManager.Instance.PlayBGM(clip, true);
			}
		}
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
