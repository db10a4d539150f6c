/*
 * Chooses the field music on open, and on resume re-enables the quest UI in two stages. The
 * tutorial check on the QuestSelectionPageController runs at once; after one second the UICamera
 * LAYER_DEFAULT mask is restored and that controller's quest colliders are turned on. The
 * controller is found by GameObject name each time, so if no active object has that name both
 * calls are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestSelectionPage : PageRoot {

	public Camera NGUICamera;

	protected override void onOpen(params object[] parameters) {
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		string clipString;
		if( Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>() != null ) {
			// fieldId is used as a 1-based index: fieldId 3 reads element 2 of the summary array.
			clipString = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>()[battleSelectedModel.fieldId-1].bgm;

		} else {
			// Used when no field summary array is loaded.
			clipString = "bgm_kingdom";
		}
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", clipString);
		if(clip == null){
			Debug.LogError("BGMリソース存在しない！");
			return;
		}
		SoundManager.Instance.PlayBGM(clip, true, true);
	}

	protected override void onClose() {
	}

	protected override void onSuspend() {
	}

	protected override void onResume(params object[] parameters) {
		StartCoroutine(this.EnableCamera());
		// Runs before the delayed restore in EnableCamera, which happens one second later.
		GameObject guiController = GameObject.Find ("QuestSelectionPageController");
		if(guiController != null) {
			QuestSelectionPageController questSelectCon = guiController.GetComponent<QuestSelectionPageController>();
			if(questSelectCon != null) {
				questSelectCon.CheckIfTutorial();
			}
		}
	}

	private IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1.0f);
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		GameObject gui = GameObject.Find("QuestSelectionPageController");
		if( gui != null)
		{
			QuestSelectionPageController con = gui.GetComponent<QuestSelectionPageController>();
			if( con != null)
			{
				con.SetQuestCollider(true);
			}
		}
	}
}
