using UnityEngine;

/// <summary>
/// Free quest card on the quest selection page: the quest's name, its new mark and its
/// background image.
/// </summary>
public class FreeQuestBaseController : MonoBehaviour
{
	public UILabel StoryNameLabel;
	public UISprite NewSprite;
	public UITexture SpriteWorld;

	public QuestDataModel QuestData;

	public void Init()
	{
		if (QuestData == null) return;
		if (StoryNameLabel != null) StoryNameLabel.text = QuestData.questName;
		if (NewSprite != null) NewSprite.enabled = QuestData.eQuestState == EquestState.QUEST_NEW;
		TextureModel model = TextureListModel.GetTextureModel("bg/quest", QuestData.bgName + ".jpg");
		if (model != null && SpriteWorld != null) SpriteWorld.mainTexture = model.Texture;
	}
}
