/*
 * Shows one release screen for each unit story in the battle effect model and moves to the next
 * screen on each click. After the last screen it shows the result title and moves to the next
 * result step. If there are no stories, the step is skipped at once. Input is blocked while each
 * screen is being filled and turned back on one second later by EnableCamera.
 */
using UnityEngine;
using System.Collections;

public class UnitStoryReleaseAnimationController : QuestResultStepController {

	public GameObject AnimationObject;
	public UILabel WorldName;
	public UILabel AreaName;
	public UILabel StoryName;
	public UITexture UnitCutIn;
	public GameObject ResultTitle;

	UnitStoryMstModel[] _unitStoryMst;
	/// <summary>
	/// Index of the story being shown, checked against the array length in OnClick.
	/// </summary>
	int _currentPosition;

	void Awake() {
		
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;

		BattleEffectModel battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel> ();
		_unitStoryMst = battleEffectModel.unitStoryMst;

		if ((_unitStoryMst == null) || (_unitStoryMst.Length == 0)) {
			GoNext.Invoke ();
			return;
		}

		_currentPosition = 0;
		// The title stays hidden until all stories have been shown.
		ResultTitle.SetActive (false);
		FillAnimationInfo ();

	}

	void FillAnimationInfo()
	{
		StoryName.text = _unitStoryMst [_currentPosition].title;
		WorldName.text = _unitStoryMst [_currentPosition].worldName;
		AreaName.text = _unitStoryMst [_currentPosition].areaName;
		UnitCutIn.mainTexture = LoadCutInTexture (_unitStoryMst [_currentPosition].unitImg);
		AnimationObject.SetActive (true);
		StartCoroutine(EnableCamera());
	}

	public override void OnClick()
	{
		resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		_currentPosition ++;
		if (_unitStoryMst.Length <= _currentPosition) {
			ResultTitle.SetActive (true);
			GoNext.Invoke ();
		} else {
			// Deactivating the object first means FillAnimationInfo reactivates it for the next
			// story.
			AnimationObject.SetActive (false);
			FillAnimationInfo ();
		}
	}

	IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1);
		// The camera may be gone by the time the one-second wait ends, so it is checked before the
		// mask is restored.
		if (resultPageController.NGUICamera != null) {
			resultPageController.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}

	private Texture2D LoadCutInTexture(string unitImg)
	{
		TextureModel model = TextureListModel.GetTextureModel("unit/cutin", unitImg + ".png");
		// Returns null when no texture model exists under that name.
		return model == null ? null : model.Texture; 
	}

}
