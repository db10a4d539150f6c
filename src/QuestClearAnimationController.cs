/*
 * Plays the end-of-quest animation step. On enable it shows the clear animation, or, for JOIN and
 * VS battles, the end animation with the distance reached; once that animation stops, it advances
 * after waitTime seconds.
 */
using UnityEngine;

public class QuestClearAnimationController : QuestResultStepController
{
	// Animation and settings for Quest Clear --------
	public GameObject clearContainer;
	public Animation clearAnimation;

	public GameObject endContainer;
	public Animation endAnimation;
	public UILabel distanceLabel;

	private bool _modeClear;
	
	public float waitTime=0;

	void OnEnable() {
		endContainer.SetActive(false);
		clearContainer.SetActive(false);
		
		BattleSelectedModel battle = BattleSelectedModel.Get();
		var model = Singleton<DataBase>.Instance.GetModel<BattleResultModel>();
		switch(battle.battleType) {
		case BattleType.JOIN:
			_modeClear = false;
			distanceLabel.text ="到達距離: [ffd11b]"+model.jointDistance.ToString()+"m[-]";
			endContainer.SetActive(true);
			break;
		case BattleType.VS:
			// VS results wait 3 seconds before advancing; other battle types keep the Inspector
			// value.
			waitTime = 3;
			_modeClear = false;
			distanceLabel.text ="到達距離: [ffd11b]"+model.competitionDistance.ToString()+"m[-]";
			endContainer.SetActive(true);
			break;
		default:
			_modeClear = true;
			clearContainer.SetActive(true);
			break;
		}
	}

	// Update is called once per frame
	void Update () {
		bool isPlaying = true;
		if(_modeClear){
			isPlaying = clearAnimation.isPlaying;
		}else{
			isPlaying = endAnimation.isPlaying;
		}

		// WaitAndGoNext is started from the first frame in which the chosen animation is no longer
		// playing.
		if (!isPlaying) {
			StartCoroutine(WaitAndGoNext(waitTime));
		}
	}
}
