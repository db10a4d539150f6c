using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuCreditPageController : UIControllerBase
{
	/// <summary>
	/// Gaps taken off the layout cursor: after each position group, after each normal name and
	/// after each sub name.
	/// </summary>
	private const float spaceBeforeNextPosition = 20;
	private const float spaceBeforeNextName = 50;
	private const float spaceBeforeNextSubName = 25;

	/// <summary>
	/// X offsets inside a group, with position titles further left than the names.
	/// </summary>
	private const float positionLabelXLocalPosition = -62f;
	private const float nameLabelXLocalPosition = -20f;
	/// <summary>
	/// Extra downward shift for a position title whose text spans more than one line.
	/// </summary>
	private const float labelYLocalPositionLineBreakSpace = -17f;
	/// <summary>
	/// A sub name is drawn this far above the running name offset.
	/// </summary>
	private const float subLabelYLocalPositionSpace = 20f;

	private const float creditsStartYPosition = 120f;
	private const float copyrightsStartYPosition = -7000f;

	//クレジットなど移動するオブジェジェクト
	public GameObject CreditPanel;
	public GameObject CopyrightsPanel;
	public GameObject Copyright;
	
	//クレジットテキストを配置する際にベースにするプレファブをセット
	public GameObject CreditsBasePositionLabel;
	public GameObject CreditsBaseNameLabel;
	public GameObject CreditsBaseSubNameLabel;

	public GameObject CopyrightsBaseTitleLabel;
	public GameObject CopyrightsBaseContentsLabel;


	//DraggablePanel
	public UIDraggablePanel DraggablePanel;

	//最後に表示する画像
	public UITexture FinalTexture;

	//PageTitleText
	public UILabel CreditsPageTitle;

	/// <summary>
	/// Upward speed per second; Update multiplies it by Time.deltaTime, so the pace does not depend
	/// on frame rate.
	/// </summary>
	public float creditSpeed = 0.1946f;

	private UnityEngine.Vector3 FinalTextureFinalPosition = new UnityEngine.Vector3(-70, -13000, 0);
	private UnityEngine.Vector3 CreditsPageTitleStartPosition = new UnityEngine.Vector3(-215f, 220f, 0);

	/// <summary>
	/// Name lists in the order addListData inserted them; initializeCredits pairs entry i with
	/// PositionsList[i].
	/// </summary>
	private System.Collections.Generic.List<System.Collections.Generic.List<string>> PositionsListList = new System.Collections.Generic.List<System.Collections.Generic.List<string>> ();
	private System.Collections.Generic.List<string> PositionsList = new System.Collections.Generic.List<string> ();
	/// <summary>
	/// Filled only on the first initializeCredits call and reused after that. Later calls still
	/// show current data because addListData refills the same list objects in place.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> creditsMap = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> ();

	//bool
	private bool mustScroll;

	private float startY;

	/// <summary>
	/// One list per credit position; addListData clears and refills each one on every initialize.
	/// </summary>
	private System.Collections.Generic.List<string> projectManagerList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> directionList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> planningList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> mainDesignList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> designList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> engineList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> serverList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> creativeList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> battleList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> mainCharacterList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> characterDesignList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> characterMakingList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> backgroundDesignList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> effectList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> movieList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> soundList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> mainComposedList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> mainArrangedList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> mainCharacterVoiceList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> characterVoiceList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> animationList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> marketingList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> qualityList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> specialList = new System.Collections.Generic.List<string> ();

	private System.Collections.Generic.List<string> copyrightsList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> copyrightsTransformList = new System.Collections.Generic.List<string> ();
	private System.Collections.Generic.List<string> copyrightsContentsList = new System.Collections.Generic.List<string> ();

	// Awake
	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Start runs once per component, so enabling the page again lays out the credits anew but
		// does not call PlayBGM again.
		Singleton<SoundManager>.Instance.PlayBGM("maintheme_full", false);
	}

	/// <summary>
	/// PageController method.
	/// </summary>
	void OnEnable()
	{
		// Layout runs on every enable; Invoke finds StartScroll by name and calls it two seconds
		// later.
		initialize ();
		Invoke ("StartScroll", 2);

	}

	private void StartScroll()
	{
		mustScroll = true;
	}

	private void NormalSpeed()
	{
		creditSpeed = 0.1f;
	}
	
	// Update is called once per frame
	void Update ()
	{

		if (mustScroll)
		{
			//エンドピッタリで止める
			if (FinalTexture.transform.position.y >= 0f)
			{
				//エンド
				mustScroll = false;
				// When FinalTexture reaches world y 0, the colliders and DraggablePanel are
				// switched off so the finished roll can no longer be dragged. The texture is then
				// snapped to exactly 0 so the last frame's overshoot does not show.
				CreditPanel.GetComponent<BoxCollider> ().enabled = false;
				CopyrightsPanel.GetComponent<BoxCollider> ().enabled = false;
				FinalTexture.transform.position = new UnityEngine.Vector3(FinalTexture.transform.position.x, 0, FinalTexture.transform.position.z);

				DraggablePanel.enabled = false;
				
			}
			else if (mustScroll)
			{
				CreditPanel.transform.Translate (UnityEngine.Vector3.up * UnityEngine.Time.deltaTime * creditSpeed);
				CopyrightsPanel.transform.Translate (UnityEngine.Vector3.up * UnityEngine.Time.deltaTime * creditSpeed);
				
			}
		}
	}


	/// <summary>
	/// Picks sub-name styling from the two indices alone: name 2 of position 17, and every odd name
	/// index (1, 3, 5 and so on) of position 18. All other names get the normal label, so
	/// reordering positions in the data changes which names get this style.
	/// </summary>
	bool TestIfSubLabel(int positionCpt, int nameCpt)
	{
		if (positionCpt == 17 && nameCpt == 2)
		{
			return true;
		}
		
		if (positionCpt == 18 && (nameCpt % 2) != 0)
		{
			return true;
		}
		
		return false;
	}


	private void initialize()
	{
		// Reset here, before initializeCredits adds creditsStartYPosition, so every enable starts
		// the layout at y 120.
		startY = 0;
		mustScroll = false;
		// Switches back on what the end of a previous scroll switched off and returns both panels
		// to their start before DraggablePanel recalculates.
		CreditPanel.GetComponent<BoxCollider> ().enabled = true;
		CopyrightsPanel.GetComponent<BoxCollider> ().enabled = true;
		DraggablePanel.enabled = true;
		CreditPanel.transform.localPosition = new UnityEngine.Vector3 (0, 0, 0);
		CopyrightsPanel.transform.localPosition = new UnityEngine.Vector3 (0, 0, 0);
		DraggablePanel.ResetPosition ();

		// Cleared so that addListData's inserts start again at index 0 and line up with
		// PositionsList.
		PositionsListList.Clear ();

		CreditsPageTitle.transform.localPosition = CreditsPageTitleStartPosition;
		FinalTexture.transform.localPosition = FinalTextureFinalPosition;

		initializeCredits ();
		initializeCopyrights ();
	}

	/// <summary>
	/// Replaces data's contents with list, turning each [NewLine] token into Environment.NewLine,
	/// so "A[NewLine]B" becomes two lines. With insert true the same list object is appended to
	/// PositionsListList, so call order decides its index. A null list throws in the foreach.
	/// </summary>
	private void addListData( string[] list, System.Collections.Generic.List<string> data, bool insert = true)
	{
		data.Clear ();
		foreach (string str in list) 
		{
			data.Add (str.Replace("[NewLine]", System.Environment.NewLine));
		}

		if (insert) 
		{
			PositionsListList.Add (data);
		}
	}
	
	private void initializeCredits ()
	{
		// Children with these names are the panel's fixed items and are kept; every other child,
		// such as the groups built last time, is destroyed.
		System.Collections.Generic.List<string> name = new System.Collections.Generic.List<string> ();
		name.Add ("BaseItem");
		name.Add ("Label_GameTitle");
		name.Add ("Logo_Texture");
		ClearChildrenSerch (CreditPanel, name);
		startY += creditsStartYPosition;
		
		// Counts groups in the order the map is enumerated; TestIfSubLabel relies on it.
		int positionCpt = 0;
		
		CreditDataModel model = Singleton<DataBase>.Instance.GetModel<CreditDataModel> ();

		// insert false keeps the titles out of PositionsListList; the 24 calls that follow supply
		// the name lists in the order the titles must match.
		addListData (model.positionsList, PositionsList, false);
		addListData (model.projectManager, projectManagerList);
		addListData (model.direction, directionList);
		addListData (model.planning, planningList);
		addListData (model.mainDesigned, mainDesignList);
		addListData (model.designed, designList);
		addListData (model.programmed, engineList);
		addListData (model.serverBasementEnginnering, serverList);
		addListData (model.creativeManaged, creativeList);
		addListData (model.battleDirected, battleList);
		addListData (model.mainCharacterDesigned, mainCharacterList);
		addListData (model.characterDesigned, characterDesignList);
		addListData (model.characterMaking, characterMakingList);
		addListData (model.backgroundDesigned, backgroundDesignList);
		addListData (model.effectDesigned, effectList);
		addListData (model.movieCreated, movieList);
		addListData (model.soundCreated, soundList);
		addListData (model.mainComposed, mainComposedList);
		addListData (model.arranged, mainArrangedList);
		addListData (model.mainVoiceActor, mainCharacterVoiceList);
		addListData (model.voiceActor, characterVoiceList);
		addListData (model.animationCreated, animationList);
		addListData (model.marketing, marketingList);
		addListData (model.qualityAssurance, qualityList);
		addListData (model.specialThanks, specialList);

		// Dictionary.Add throws on a repeated title. PositionsList may hold no more titles than
		// name lists were inserted, or PositionsListList[i] is out of range.
		if (creditsMap.Count == 0)
		{
			for(int i = 0; i < PositionsList.Count; i++)
			{
				creditsMap.Add (PositionsList [i], PositionsListList [i]);
			}
		}

		foreach (KeyValuePair<string, System.Collections.Generic.List<string>> kvp in creditsMap)
		{
			
			// pos is the next name's offset inside this group, while startY tracks the same
			// descent for the whole panel.
			float pos = 0;
			GameObject o = new GameObject ();
			o.transform.parent = CreditPanel.transform;
			GameObjectUtility.Reset (o);
			// Each group is anchored at the current cursor, and its labels are placed relative to
			// that anchor.
			o.transform.localPosition = new UnityEngine.Vector3 (0, startY, 0);
			GameObject go = GameObjectUtility.AddChild (o, CreditsBasePositionLabel);
			UILabel creditPageMenuLabel = go.GetComponent<UILabel> ();
			
			string name2 = kvp.Key;
			o.gameObject.name = name2;
			creditPageMenuLabel.text = name2;
			if (go.GetComponent<UILabel> ().text.Contains (System.Environment.NewLine))
			{
				//行の切り替わりが入る
				go.transform.localPosition = new UnityEngine.Vector3 (positionLabelXLocalPosition, labelYLocalPositionLineBreakSpace, 0f);
			}
			else
			{
				//1行対応
				go.transform.localPosition = new UnityEngine.Vector3 (positionLabelXLocalPosition, 0f, 0f);
			}
			
			// Example with no sub names: three names get local y 0, -50 and -100, and startY falls
			// by 150 plus the 20 gap after the group, from 120 to -50. A sub name sits 20 above
			// the running offset and costs only 25.
			for(int cpt = 0; cpt < kvp.Value.Count; cpt++)
			{
				if (TestIfSubLabel(positionCpt, cpt))
				{
					GameObject sub = GameObjectUtility.AddChild (o, CreditsBaseSubNameLabel);
					sub.GetComponent<UILabel> ().text = kvp.Value[cpt];
					sub.transform.localPosition = new UnityEngine.Vector3 (nameLabelXLocalPosition, pos + subLabelYLocalPositionSpace, 0);
					pos -= spaceBeforeNextSubName;
					startY -= spaceBeforeNextSubName;
				}
				else
				{
					
					GameObject go2 = GameObjectUtility.AddChild (o, CreditsBaseNameLabel);
					go2.GetComponent<UILabel> ().text = kvp.Value[cpt];
					go2.transform.localPosition = new UnityEngine.Vector3 (nameLabelXLocalPosition, pos, 0);
					pos -= spaceBeforeNextName;
					startY -= spaceBeforeNextName;
				}
			}
			startY -= spaceBeforeNextPosition;
			positionCpt++;
		}
		// The collider covers the laid-out height plus 815: with startY at -50, its center is at y
		// -25 and its height is 865.
		BoxCollider panelBc = CreditPanel.GetComponent<BoxCollider>();
		panelBc.center = new UnityEngine.Vector3 (0, startY / 2, 0);
		panelBc.size = new UnityEngine.Vector3 (1000f, UnityEngine.Mathf.Abs (startY) + 815f, 1);
	}

	private void initializeCopyrights ()
	{
		System.Collections.Generic.List<string> keptNames = new System.Collections.Generic.List<string> ();
		keptNames.Add ("CopyrightBateItem");
		keptNames.Add ("Label_DirectionTitle");
		
		ClearChildrenSerch (Copyright, keptNames);

		CopyrightsDataModel model = Singleton<DataBase>.Instance.GetModel<CopyrightsDataModel> ();

		// None of these lists enters PositionsListList. They are read by a shared index, so the
		// title and offset lists must have at least as many entries as contents.
		addListData (model.list, copyrightsList, false);
		addListData (model.transform, copyrightsTransformList, false);
		addListData (model.contents, copyrightsContentsList, false);

		UnityEngine.Transform copyrightRoot = CopyrightsPanel.transform.GetChild (0);
		copyrightRoot.localPosition = new UnityEngine.Vector3 (0, startY - 315, 0);

		float max = 0;
		float labelSize = 0;
		for(int i = 0; i < copyrightsContentsList.Count; i++)
		{
			GameObject partRoot = new GameObject ();
			partRoot.transform.parent = copyrightRoot;
			GameObjectUtility.Reset (partRoot);
			// Each block's y offset is parsed with float.Parse under the current culture, and text
			// that does not parse throws FormatException.
			partRoot.transform.localPosition = new UnityEngine.Vector3 (0, float.Parse (copyrightsTransformList [i]), 0);

			GameObject title = GameObjectUtility.AddChild (partRoot, CopyrightsBaseTitleLabel);
			UILabel copyrightTitleLabel = title.GetComponent<UILabel> ();
			
			string str = copyrightsList [i];
			partRoot.gameObject.name = str;
			copyrightTitleLabel.text = str;
			title.transform.localPosition = new UnityEngine.Vector3 (-65, -50, 0);
			
			GameObject contents = GameObjectUtility.AddChild (partRoot, CopyrightsBaseContentsLabel);
			contents.GetComponent<UILabel> ().text = copyrightsContentsList [i];
			contents.transform.localPosition = new UnityEngine.Vector3 (-65, -90, 0);
			
			// Each pass overwrites these values, so after the loop max and labelSize describe only
			// the final block.
			max = float.Parse (copyrightsTransformList [i]);
			labelSize = contents.GetComponent<UILabel> ().height;
		}
		
		BoxCollider panelBc = CopyrightsPanel.GetComponent<BoxCollider>();
		// Example: startY -2000, last offset -6000 and last label height 400 give max - labelSize
		// of -6400, a collider center at y -5200 and a size y of -6400.
		panelBc.center = new UnityEngine.Vector3 (0, startY + ((max - labelSize) / 2), 0);
		panelBc.size = new UnityEngine.Vector3 (1000f, max - labelSize, 1);
		
		// With the same numbers FinalTexture lands at y -8400 in panel space; Update keeps
		// scrolling until this texture's world y reaches 0.
		FinalTexture.transform.localPosition = new UnityEngine.Vector3 (-70, startY + ((max - labelSize)), 0);
	}

	/// <summary>
	/// Destroys every direct child of go whose name is not in the list, matching names exactly.
	/// Object.Destroy takes effect at the end of the frame, so labels built right after this share
	/// the parent with the old children until then.
	/// </summary>
	public void ClearChildrenSerch(GameObject go, System.Collections.Generic.List<string> name)
	{
		foreach (Transform child in go.transform) 
		{
			if(!name.Contains(child.name)) UnityEngine.Object.Destroy (child.gameObject);
		}
		
	}

}
