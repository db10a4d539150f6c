/*
 * Runs a tabbed page that lists boost items, two kinds of materia and evolution materials. Each
 * tab is built by cloning a hidden template row once for every record in a data model fetched from
 * DataBase. OnEnable calls Init, or Update does when the templates or models arrive late; Init
 * picks the first tab from the static PageSettings, fills all four lists and starts a repeating
 * refresh of the boost timers. Clicking a row opens a confirm or info popup, and while it is open
 * the NGUI camera takes events only from the popup layer; every close path restores the default
 * layer and the footer menu layer. Confirming a materia popup sends an arm-materia or limit-break
 * request, and its reply updates the selected unit in DataBase and shows a result popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ItemListPageController : UIControllerBase
{
	/// <summary>
	/// Inspector references for the boost tab: its panel, grid, row template and three popups.
	/// Confirm2 also serves as the shared info popup for every tab through the OpenInfoPopup
	/// overloads, so its fields are written for materia and evolution rows too.
	/// </summary>
	[Serializable]
	public class BoostItemContents
	{
		public GameObject            Contents;
		public GameObject            UIGrid;
		public GameObject            BoostItemBase;
		public GameObject            Confirm1Popup;
		public GameObject            Confirm1PopupOkButton;
		public UILabel               Confirm1Text;
		public GameObject            Confirm2Popup;
		public GameObject            Confirm2PopupOkButton;
		/// <summary>
		/// Only one of these two is meant to be visible at a time. OpenInfoPopup shows the texture
		/// for boost and materia records and the sprite for evolution materials.
		/// </summary>
		public UITexture             Confirm2ImgTexture;
		public UISprite              Confirm2ImgSprite;
		public GameObject            Confirm2Title;
		public GameObject            Confirm2Explain;
		public GameObject            Confirm2Info;
		public GameObject            Confirm3Popup;
		public GameObject            Confirm3PopupOkButton;
		public UITexture             Confirm3ImgTexture;
		public GameObject            Confirm3Label1;
		public GameObject            Confirm3Label2;
	}

	/// <summary>
	/// Inspector references for the three materia tabs, plus the unit card template that the
	/// limit-break result popup clones.
	/// </summary>
	[Serializable]
	public class MaterialContents
	{
		/// <summary>
		/// Rise tab. Confirm1 compares the unit's current materia (left) with the chosen one
		/// (right). Confirm2 equips onto a unit that has no materia yet. Confirm3 shows the armed
		/// result, and its back button leaves the page.
		/// </summary>
		[Serializable]
		public class RizeMaterialContents
		{
			public GameObject            Contents;
			public GameObject            UIGrid;
			public GameObject            MaterialBase;
			public GameObject            Confirm1Popup;
			public GameObject            Confirm1PopupOkButton;
			public GameObject            Confirm1PopupCancelButton;
			public UITexture             Confirm1PopupLeftImgTexture;
			public GameObject            Confirm1PopupLeftTitle;
			public GameObject            Confirm1PopupLeftExplain;
			public UITexture             Confirm1PopupRightImgTexture;
			public GameObject            Confirm1PopupRightTitle;
			public GameObject            Confirm1PopupRightExplain;
			public GameObject            Confirm2Popup;
			public GameObject            Confirm2PopupOkButton;
			public GameObject            Confirm2PopupCancelButton;
			public UITexture             Confirm2ImgTexture;
			public GameObject            Confirm2Title;
			public GameObject            Confirm2Explain;
			public GameObject            Confirm3Popup;
			public GameObject            Confirm3PopupBackButton;
			public UITexture             Confirm3MaterialImgTexture;
			public GameObject            Confirm3MaterialName;
			public GameObject            Confirm3MaterialDescription;
			public GameObject            Confirm4Popup;
			public GameObject            Confirm4PopupOkButton;
			public UITexture             Confirm4ImgTexture;
			public GameObject            Confirm4Label1;
			public GameObject            Confirm4Label2;
		}

		/// <summary>
		/// Limit tab. Confirm1 asks before the limit-break request is sent. Confirm3 shows the
		/// reply's before and after numbers, with a unit card cloned under Confirm3UnitBase.
		/// </summary>
		[Serializable]
		public class LimitMaterialContents
		{
			public GameObject            Contents;
			public GameObject            UIGrid;
			public GameObject            MaterialBase;
			public GameObject            Confirm1Popup;
			public GameObject            Confirm1PopupOkButton;
			public GameObject            Confirm1PopupCancelButton;
			public UITexture             Confirm1ImgTexture;
			public UILabel               Confirm1Title;
			public UILabel               Confirm1Explain;
			public GameObject            Confirm2Popup;
			public GameObject            Confirm2PopupOkButton;
			public UITexture             Confirm2ImgTexture;
			public GameObject            Confirm2Label1;
			public GameObject            Confirm2Label2;
			public GameObject            Confirm3Popup;
			public GameObject            Confirm3UnitBase;
			public GameObject            Confirm3PopupBackButton;
			public UILabel               Confirm3LimitBreakLevel;
			public UILabel               Confirm3MaxLevel;
			public UILabel               Confirm3Attack;
			public UILabel               Confirm3Defence;
			public UILabel               Confirm3Hp;
		}

		/// <summary>
		/// Evolution tab. Its panel, grid and row template are filled here, and its Confirm1 OK
		/// button only closes that popup.
		/// </summary>
		[Serializable]
		public class EvolutionMaterialContents
		{
			public GameObject            Contents;
			public GameObject            UIGrid;
			public GameObject            MaterialBase;
			public GameObject            Confirm1Popup;
			public GameObject            Confirm1PopupOkButton;
			public UITexture             Confirm1ImgTexture;
			public GameObject            Confirm1Label1;
			public GameObject            Confirm1Label2;

		}

		/// <summary>
		/// Template cloned by OnReceiveLimitBreak into Confirm3UnitBase on each successful limit
		/// break.
		/// </summary>
		public GameObject                   UnitBase;
		
		public RizeMaterialContents         RiseMaterial;
		public LimitMaterialContents        LimitMaterial;
		public EvolutionMaterialContents    EvolutionMaterial;
	}

	/// <summary>
	/// Static, so it outlives this component and is shared by every instance. Init maps it to the
	/// first tab shown, and any value other than 1, 2 or 3 falls back to the boost tab.
	/// </summary>
	public static int PageSettings = SETTINGS_DEFAULT;
	public const int SETTINGS_DEFAULT  = 0;
	public const int SETTINGS_RIZE_MATERIA  = 1;
	public const int SETTINGS_LIMIT_MATERIA  = 2;
	public const int SETTINGS_EVOLUTION  = 3;
	
	/// <summary>
	/// Compared with MateriaData.type to sort materia into tabs. The rise list drops TYPE_LIMIT
	/// records and the limit list drops TYPE_RIZE records, so a record of any other type shows in
	/// both lists. These are static fields rather than constants, so assigning them moves records
	/// between tabs.
	/// </summary>
	public static int TYPE_LIMIT  = 1;
	public static int TYPE_RIZE = 2;

	/// <summary>
	/// Static mode flag read by the list builders and the click handlers. Under
	/// SEND_TYPE_USE_MATERIAL, materia the selected unit cannot take is grayed out and a click
	/// opens an equip or limit-break popup. Under SEND_TYPE_DEFAULT, a click goes to the unit top
	/// page instead.
	/// </summary>
	public static int SendType = SEND_TYPE_DEFAULT;
	public const int SEND_TYPE_DEFAULT  = 0;
	public const int SEND_TYPE_USE_MATERIAL  = 1;
	
	/// <summary>
	/// Its eventReceiverMask is narrowed to the popup layer when a popup opens and set back to the
	/// default layer when one closes. Most handlers check it for null first, but several result and
	/// reply paths use it directly.
	/// </summary>
	public UICamera NGUICamera = null;
	
	/// <summary>
	/// Buttons 1 to 4 select the boost, rise, limit and evolution tabs. Each must carry a UIToggle,
	/// which the tween callbacks and SwitchToggleComponentStatus set. ButtonMark is the indicator
	/// tweened under the active tab.
	/// </summary>
	public GameObject ShopButton;
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;
	public GameObject Button4;
	public GameObject ButtonMark;

	/// <summary>
	/// Assigned in OnEnable from DataBase. The builders index these arrays directly, so all three
	/// must be present before Init runs.
	/// </summary>
	private BoostItemInfoDataModel  BoostItemList;
	private UserMateriaDataModel    MaterialList;
	private UserEvolutionMaterialDataModel EvoMaterialList;

	/// <summary>
	/// Set by Init and cleared by OnDisable, so Update calls Init at most once per enable.
	/// </summary>
	private bool _init = false;
	
	public bool     IsFromMenu = false;
	public bool     IsFromUnitDetail = false;
	/// <summary>
	/// Flipped on every tick of correctionUnitStatusChange. Boost rows with time left therefore
	/// alternate between the quantity label and the countdown label.
	/// </summary>
	public bool     TimerFlag = false;

	public UILabel  SubTitletLabel;

	/// <summary>
	/// Master id of the last materia row clicked in OnMaterialClicked.
	/// </summary>
	private int SelectedMaterialId = 0;
	
	/// <summary>
	/// Which panel viewContents shows. Init sets it from PageSettings, and the four tab handlers
	/// set it on click.
	/// </summary>
	private enum ContentsType : int
	{
		BoostItem,
		RizeMaterial,
		LimitMaterial,
		EvoMaterial
	}
	/// <summary>
	/// new ContentsType() yields the zero member, BoostItem.
	/// </summary>
	private ContentsType contentType = new ContentsType();
	
	/// <summary>
	/// Set when a tab marker tween starts and cleared in that tween's completion callback.
	/// </summary>
	private bool iTweenMoving = false;

	public BoostItemContents BoostItem = new BoostItemContents();
	public MaterialContents  Material = new MaterialContents();
	
	
	// Use this for initialization
	void Awake()
	{
		// During the first-materia tutorial nothing below runs, so no button handler and no API
		// error handler is registered.
		if (TutorialManager.IsFirstMaterial()) {
			return;
		}
		
		// Handlers are bound by method name, so each string must match a public method of this
		// class exactly. Renaming a handler means changing its string here too.
		if (ShopButton != null) {
			RegistUIButton(ShopButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Button1 != null) {
			RegistUIButton(Button1, "OnButton1Clicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Button2 != null) {
			RegistUIButton(Button2, "OnButton2Clicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Button3 != null) {
			RegistUIButton(Button3, "OnButton3Clicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Button4 != null) {
			RegistUIButton(Button4, "OnButton4Clicked", UIButtonMessage.Trigger.OnClick);
		}
		
		// Popup buttons are bound even when their popup is hidden, so each popup works as soon as
		// it is activated.
		if (BoostItem.Confirm1PopupOkButton != null) {
			RegistUIButton(BoostItem.Confirm1PopupOkButton, "OnBoostItemConfirm1PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BoostItem.Confirm2PopupOkButton != null)
		{
			RegistUIButton(BoostItem.Confirm2PopupOkButton, "OnBoostItemConfirm2PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (BoostItem.Confirm3PopupOkButton != null)
		{
			RegistUIButton(BoostItem.Confirm3PopupOkButton, "OnBoostItemConfirm3PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (Material.RiseMaterial.Confirm1PopupOkButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm1PopupOkButton, "OnRiseMaterialConfirm1PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.RiseMaterial.Confirm1PopupCancelButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm1PopupCancelButton, "OnRiseMaterialConfirm1PopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.RiseMaterial.Confirm2PopupOkButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm2PopupOkButton, "OnRiseMaterialConfirm2PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.RiseMaterial.Confirm2PopupCancelButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm2PopupCancelButton, "OnRiseMaterialConfirm2PopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.RiseMaterial.Confirm3PopupBackButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm3PopupBackButton, "OnRiseMaterialConfirm3PopupBackButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.RiseMaterial.Confirm4PopupOkButton != null) {
			RegistUIButton(Material.RiseMaterial.Confirm4PopupOkButton, "OnRiseMaterialConfirm4PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (Material.LimitMaterial.Confirm1PopupOkButton != null) {
			RegistUIButton(Material.LimitMaterial.Confirm1PopupOkButton, "OnLimitMaterialConfirm1PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.LimitMaterial.Confirm1PopupCancelButton != null) {
			RegistUIButton(Material.LimitMaterial.Confirm1PopupCancelButton, "OnLimitMaterialConfirm1PopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.LimitMaterial.Confirm2PopupOkButton != null) {
			RegistUIButton(Material.LimitMaterial.Confirm2PopupOkButton, "OnLimitMaterialConfirm2PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (Material.LimitMaterial.Confirm3PopupBackButton != null) {
			// The limit Confirm3 back button is bound to
			// OnLimitMaterialConfirm3PopupOkButtonClicked, which closes that popup and leaves the
			// page.
			RegistUIButton(Material.LimitMaterial.Confirm3PopupBackButton, "OnLimitMaterialConfirm3PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (Material.EvolutionMaterial.Confirm1PopupOkButton != null) {
			RegistUIButton(Material.EvolutionMaterial.Confirm1PopupOkButton, "OnEvolutionMaterialConfirm1PopupOkButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		// Routes API errors to onError, which ends every pending API call.
		Singleton<APIManager>.Instance.SetErrorEvent( onError );
	}

	void Start ()
	{
	}

	void OnEnable()
	{
		// SetAtlasTexture comes from the base class. It runs before the early returns below, so it
		// runs even when the build is skipped.
		SetAtlasTexture();

		// Without these templates or the data models, the page is not built here. Update only
		// calls Init once they are present.
		if (Material.RiseMaterial.MaterialBase == null) {
			return;
		}
		if (Material.EvolutionMaterial.MaterialBase == null) {
			return;
		}

		// All three models are read on every enable, so the rows reflect what DataBase holds at
		// that moment. BoostItemList is not null-checked here, but boostItemCreateObjects reads
		// its array.
		BoostItemList    = DataBase.Instance.GetModel<BoostItemInfoDataModel>();
		EvoMaterialList = DataBase.Instance.GetModel<UserEvolutionMaterialDataModel>();
		MaterialList    = DataBase.Instance.GetModel<UserMateriaDataModel>();

		if( EvoMaterialList == null )
		{
			return;
		}
		if (MaterialList == null)
			return;
		
		MateriaPageParamModel data = DataBase.Instance.GetModel<MateriaPageParamModel>();

		// The tab toggles are turned off now and back on by the coroutine after 0.5 s. That
		// matches the marker tween time in viewContents, so the toggles stay inert while the
		// marker started by Init is moving.
		SwitchToggleComponentStatus(false);
		StartCoroutine("SwitchToggleComponentStatusDelay", true);

		Init();
		
		// In the first-materia tutorial, the overlay page is loaded additively after one second.
		// The rise list's scroll panel is disabled and tabs 1, 3 and 4 are hidden, leaving only
		// the rise tab.
		if (TutorialManager.IsFirstMaterial())
		{
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () => {
				TutorialManager.ppt_id = 418;
				Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);	
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, true);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			});

			UIDraggablePanel drag = Material.RiseMaterial.UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
			if (drag != null)
			{
				drag.enabled = false;
			}
			Button1.GetComponent<UIToggle>().gameObject.SetActive(false);
			Button3.GetComponent<UIToggle>().gameObject.SetActive(false);
			Button4.GetComponent<UIToggle>().gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		// Clearing the flag makes the next enable rebuild every list.
		_init = false;
	}
	
	void Update ()
	{
		// Retries Init once both materia templates and both materia models are present and Init
		// has not run since the last enable. BoostItemList is not part of this check, though Init
		// reads it.
		if(!_init && Material.RiseMaterial.MaterialBase != null && Material.EvolutionMaterial.MaterialBase != null && MaterialList != null && EvoMaterialList != null)
		{
			Init();
		}
	}

	void Init()
	{
		// Set first so that Update never calls Init again in the next frame.
		_init = true;

		// PageSettings 0 to 3 map to the four tabs. For example, 2 opens the limit tab, and 7
		// falls through to default and opens the boost tab.
		switch (PageSettings) 
		{
			default:
			case SETTINGS_DEFAULT:
				contentType = ContentsType.BoostItem;
				break;
		
			case SETTINGS_RIZE_MATERIA:
				contentType = ContentsType.RizeMaterial;
				break;
		
			case SETTINGS_LIMIT_MATERIA:
				contentType = ContentsType.LimitMaterial;
				break;

			case SETTINGS_EVOLUTION:
				contentType = ContentsType.EvoMaterial;
				break;
		}
		
		// The chosen panel is shown and its marker tween starts before the rows are cloned. All
		// four lists are then built, whichever tab is visible.
		viewContents();
		boostItemCreateObjects();
		evolutionMaterialCreateObjects();
		riseMaterialCreateObjects();
		limitMaterialCreateObjects();
		
		// Each grid is told to lay out its new children, and each template is then hidden.
		// Templates are excluded from every builder's cleanup and stay in place for the next
		// rebuild.
		BoostItem.UIGrid.GetComponent<UIGrid>().repositionNow = true;
		BoostItem.BoostItemBase.SetActive(false);
		
		Material.EvolutionMaterial.UIGrid.GetComponent<UIGrid>().repositionNow = true;
		Material.EvolutionMaterial.MaterialBase.SetActive(false);

		Material.RiseMaterial.UIGrid.GetComponent<UIGrid>().repositionNow = true;
		Material.RiseMaterial.MaterialBase.SetActive(false);

		Material.LimitMaterial.UIGrid.GetComponent<UIGrid>().repositionNow = true;
		Material.LimitMaterial.MaterialBase.SetActive(false);



		// Refreshes the boost row labels immediately and then every 1.5 seconds.
		InvokeRepeating("correctionUnitStatusChange", 0f, 1.5f);
	}
	
	private void correctionUnitStatusChange()
	{
		// Each tick rewrites the quantity and countdown text of boost rows that still have time
		// left, then shows only one of the two labels according to TimerFlag. Rows with no time
		// left are not touched. Every grid child must carry a BoostItemBaseController.
		foreach (Transform child in BoostItem.UIGrid.transform)
		{
			BoostItemBaseController boostItemBase = child.gameObject.GetComponent<BoostItemBaseController>();
			if (boostItemBase.boostItemInfoData != null)
			{
				if (boostItemBase.GetLimitTime() > 0)
				{
					// [ffd11b] and [-] are NGUI color markup around the owned count.
					boostItemBase.NoteLabel.text = string.Format("所持数：[ffd11b]{0}[-]", boostItemBase.boostItemInfoData.num);
					boostItemBase.TimerLabel.text = string.Format(CalcLimitTime(boostItemBase.GetLimitTime()));
					if (TimerFlag)
					{
						boostItemBase.NoteLabel.enabled    = true;
						boostItemBase.TimerLabel.enabled = false;
					}
					else
					{
						boostItemBase.NoteLabel.enabled    = false;
						boostItemBase.TimerLabel.enabled = true;
					}
				}
			}
		}
		// Flipping after the loop gives each label 1.5 s on screen in turn.
		if (TimerFlag)
		{
			TimerFlag = false;
		}
		else
		{
			TimerFlag = true;
		}
	}
	
	private string CalcLimitTime(long value)
	{
		// Splits a count of seconds into hours, minutes and seconds. For example, 3725 gives 1
		// hour, 62 % 60 = 2 minutes and 5 seconds, so "01:02:05". Zero or a negative value gives
		// "00:00:00". D2 only sets a minimum width, so 360000 seconds prints "100:00:00".
		string strTime = "{0:D2}:{1:D2}:{2:D2}";
		int hour   = 0;
		int minute = 0;
		int second = 0;
		
		if (value > 0) {
			hour   = (int)(value / (60 * 60));
			minute = (int)(value / (60) % 60);
			second = (int)(value %  60);
		}
		
		return string.Format(strTime, hour, minute, second);
	}

	void boostItemCreateObjects()
	{
		// Remove old one.
		foreach (Transform child in BoostItem.BoostItemBase.transform.parent.transform)
		{
			// The template is kept so it can be cloned again. Unity defers Destroy until after the
			// current frame's update, so the removed rows are still children for the rest of this
			// call.
			if (child.gameObject != BoostItem.BoostItemBase)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		// One clone per record, added under the template's parent. An empty array leaves only the
		// hidden template.
		for(int i=0, iLength=BoostItemList.boostItemInfoData.Length; i < iLength; i++)
		{
			GameObject obj = NGUITools.AddChild(BoostItem.BoostItemBase.transform.parent.gameObject, BoostItem.BoostItemBase);
			if (obj != null)
			{
				BoostItemBaseController boostItemBase = obj.GetComponent<BoostItemBaseController>();
				boostItemBase.boostItemInfoData = BoostItemList.boostItemInfoData[i];
				// Seeds the countdown that correctionUnitStatusChange later reads back through
				// GetLimitTime.
				boostItemBase.SetLimitTime(BoostItemList.boostItemInfoData[i].limitTimeCount);
				
				boostItemBase.NameLabel.text = string.Format("{0}", boostItemBase.boostItemInfoData.name);
				boostItemBase.NoteLabel.text = string.Format("所持数：[ffd11b]{0}[-]", boostItemBase.boostItemInfoData.num);

				// The texture is looked up by folder plus img plus ".jpg". When none is found, the
				// clone keeps the texture the template had.
				var textureModel = TextureListModel.GetTextureModel("item/boost", boostItemBase.boostItemInfoData.img + ".jpg");

				if (textureModel != null)
				{
					Texture2D _texture = textureModel.Texture;
					boostItemBase.BoostItemTexture.mainTexture = _texture;
				}
				
				obj.SetActive(true);
			}
		}
		
		foreach (Transform child in BoostItem.UIGrid.transform)
		{
			// Build Boost's contents.
			BoostItemBaseController boostItemBase = child.gameObject.GetComponent<BoostItemBaseController>();
			// The first matching case wins. An active effect shows the timer; otherwise a similar
			// effect in use shows Wait; otherwise an owned count of zero shows Hint. Only the last
			// branch turns Timer off, so the other states leave Timer as cloned.
			if (boostItemBase.boostItemInfoData != null)
			{
				if (boostItemBase.boostItemInfoData.effectLimitDate > 0)
				{
					// Active boost item
					boostItemBase.Timer.SetActive(true);
				}
				else if (boostItemBase.boostItemInfoData.useSimilarEffect)
				{
					boostItemBase.Wait.SetActive(true);
				}
				else if (boostItemBase.boostItemInfoData.num == 0)
				{
					boostItemBase.Hint.SetActive(true);
				}
				else
				{
					boostItemBase.Timer.SetActive(false);
				}
				// Every row with data gets the click handler, whatever its state.
				// OnBoostItemButtonClicked repeats the same priority to choose a popup.
				RegistUIButton(child.gameObject, "OnBoostItemButtonClicked", UIButtonMessage.Trigger.OnClick);
			}
		}
	}
	
	void riseMaterialCreateObjects()
	{
		// Remove old one.
		foreach (Transform child in Material.RiseMaterial.MaterialBase.transform.parent.transform)
		{
			if (child.gameObject != Material.RiseMaterial.MaterialBase)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		for(int i=0, iLength=MaterialList.userMateriaData.Length; i < iLength; i++)
		{
			// Limit materia belong to the other tab and get no rise row.
			if (MaterialList.userMateriaData[i].type == TYPE_LIMIT) {
				continue;
			}

			GameObject obj = NGUITools.AddChild(Material.RiseMaterial.MaterialBase.transform.parent.gameObject, Material.RiseMaterial.MaterialBase);
			if (obj != null)
			{
				MaterialBaseController materialBase = obj.GetComponent<MaterialBaseController>();
				materialBase.materiaData = MaterialList.userMateriaData[i];
				
				materialBase.noteLabel.text = string.Format("所持数：[ffd11b]{0}[-]", materialBase.materiaData.num);
				
				// The shown name is cut just before the first occurrence of the marker text. Every
				// name must contain that text: IndexOf returns -1 otherwise, and Substring(0, -1)
				// throws.
				materialBase.nameLabel.text = string.Format("{0}", materialBase.materiaData.name.Substring(0, materialBase.materiaData.name.IndexOf("マテリア")));
				
				var textureModel = TextureListModel.GetTextureModel("item/material", materialBase.materiaData.img + ".jpg");
				
				if (textureModel != null)
				{
					Texture2D _texture = textureModel.Texture;
					materialBase.materialTexture.mainTexture = _texture;
				}
				
				obj.SetActive(true);
			}
		}

		// Build Rize Material's contents.
		UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
		// The selected unit is read only under SEND_TYPE_USE_MATERIAL, where the model and its
		// unitModel must be present.
		foreach (Transform child in Material.RiseMaterial.UIGrid.transform)
		{
			MaterialBaseController material = child.gameObject.GetComponent<MaterialBaseController>();
			UserMateriaDataModel tmp = DataBase.Instance.GetModel<UserMateriaDataModel>();

			if (material.materiaData != null)
			{
				bool isEquiped = false;
				bool isRankOut = false;
				bool isAlreadyLimitBreak = false;
				bool isOverFreeLimitMateriaCount = false;
				bool isMajorCharacter = false;
				
				// A row counts as equipped when its materiaMstId matches the unit's current
				// materia. The other four checks apply only to TYPE_LIMIT records: the unit's
				// minimum rarity is above capableRank, limitBreakLevel has reached
				// limitBreakLimit, limitMateriaCount has reached restrictedLimitMateriaCount, or
				// majorCharacter is 1.
				if (SendType == SEND_TYPE_USE_MATERIAL) { // Equiping from Unit list.
					if (selectedUnit.unitModel.materiaMst != null && selectedUnit.unitModel.materiaMst.materiaMstId == material.materiaData.materiaMstId) { // Check already be equiped
						isEquiped = true;
					}

					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.unitMst.uniqueUnitMinRarity > material.materiaData.capableRank) {
						isRankOut = true;
                    }

					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.limitBreakLevel >= selectedUnit.unitModel.unitStatusMst.limitBreakLimit) {
						isAlreadyLimitBreak = true;
					}
					
					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.limitMateriaCount >= tmp.restrictedLimitMateriaCount) {
						isOverFreeLimitMateriaCount = true;
                    }

					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.unitMst.majorCharacter == 1) {
						isMajorCharacter = true;
					}
				}

				// Later checks overwrite the reason text, so the last true flag wins. The order of
				// precedence runs from major character, to use count, to limit break (only when
				// some are owned), to rank, to equipped. A grayed row gets no click handler, and
				// its Hint is hidden.
				if (isEquiped || isRankOut || isAlreadyLimitBreak || isOverFreeLimitMateriaCount || isMajorCharacter)
				{
					string description = string.Empty;
					
					material.Hint.SetActive(false);
					
					if (isEquiped) {
						description = "装備中";
					}

					if (isRankOut) {
						description = "ランク外";
					}
					
					if (material.materiaData.num > 0 && isAlreadyLimitBreak) {
						description = "限界突破済み";
					}

					if (isOverFreeLimitMateriaCount) {
						// Example: with restrictedLimitMateriaCount 3, the reason reads "3回使用済み".
						description = string.Format("{0}回使用済み", tmp.restrictedLimitMateriaCount);
					}

					if (isMajorCharacter) {
						description = "使用不可";
					}

					material.grayOutReason.text = description;
					material.grayOut.SetActive(true);
				}
				else if (material.materiaData.num == 0) {
					RegistUIButton(material.Hint, "OnRiseMaterialHintClicked", UIButtonMessage.Trigger.OnClick);
					material.Hint.SetActive(true);
				}
				else {
					RegistUIButton(child.gameObject, "OnMaterialClicked", UIButtonMessage.Trigger.OnClick);
					// In the first-materia tutorial the loop stops after the first usable row, so
					// later rows get no handler and keep no state.
					if (TutorialManager.IsFirstMaterial()) {
						break;
					}
				}
			}
		}		
	}
	
	void limitMaterialCreateObjects()
	{
		// Remove old one.
		foreach (Transform child in Material.LimitMaterial.MaterialBase.transform.parent.transform)
		{
			if (child.gameObject != Material.LimitMaterial.MaterialBase)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		
		for(int i=0, iLength=MaterialList.userMateriaData.Length; i < iLength; i++)
		{
			// Mirrors the rise builder but drops TYPE_RIZE records, and uses the same name rule,
			// so every name must contain the marker text.
			if (MaterialList.userMateriaData[i].type == TYPE_RIZE) {
				continue;
			}

			GameObject obj = NGUITools.AddChild(Material.LimitMaterial.MaterialBase.transform.parent.gameObject, Material.LimitMaterial.MaterialBase);
			if (obj != null)
			{
				MaterialBaseController materialBase = obj.GetComponent<MaterialBaseController>();
				materialBase.materiaData = MaterialList.userMateriaData[i];
				
				materialBase.noteLabel.text = string.Format("所持数：[ffd11b]{0}[-]", materialBase.materiaData.num);
				
				materialBase.nameLabel.text = string.Format("{0}", materialBase.materiaData.name.Substring(0, materialBase.materiaData.name.IndexOf("マテリア")));
				
				var textureModel = TextureListModel.GetTextureModel("item/material", materialBase.materiaData.img + ".jpg");
				
				if (textureModel != null)
				{
					Texture2D _texture = textureModel.Texture;
					materialBase.materialTexture.mainTexture = _texture;
				}
				
				obj.SetActive(true);
			}
		}
		
		// Build Limit Material's contents.
		UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
		foreach (Transform child in Material.LimitMaterial.UIGrid.transform)
		{
			MaterialBaseController material = child.gameObject.GetComponent<MaterialBaseController>();
			UserMateriaDataModel tmp = DataBase.Instance.GetModel<UserMateriaDataModel>();

			if (material.materiaData != null)
			{
				bool isEquiped = false;
				bool isRankOut = false;
				bool isAlreadyLimitBreak = false;
				bool isOverFreeLimitMateriaCount = false;
				bool isMajorCharacter = false;
				
				if (SendType == SEND_TYPE_USE_MATERIAL) { // Equiping from Unit list.
					if (selectedUnit.unitModel.materiaMst != null && selectedUnit.unitModel.materiaMst.materiaMstId == material.materiaData.materiaMstId) { // Check already be equiped
						isEquiped = true;
					}

					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.unitMst.uniqueUnitMinRarity > material.materiaData.capableRank) {
						isRankOut = true;
                    }
					
					// Here a null unitStatusMst just leaves isAlreadyLimitBreak false.
					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.unitStatusMst != null && selectedUnit.unitModel.limitBreakLevel >= selectedUnit.unitModel.unitStatusMst.limitBreakLimit) {
						isAlreadyLimitBreak = true;
					}

					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.limitMateriaCount >= tmp.restrictedLimitMateriaCount) {
						isOverFreeLimitMateriaCount = true;
                    }
					
					if (material.materiaData.type == TYPE_LIMIT && selectedUnit.unitModel.unitMst.majorCharacter == 1) {
						isMajorCharacter = true;
					}
				}

				if (isEquiped || isRankOut || isAlreadyLimitBreak || isOverFreeLimitMateriaCount || isMajorCharacter)
				{
					string description = string.Empty;

					material.Hint.SetActive(false);
					
					if (isEquiped) {
						description = "装備中";
					}

					if (isRankOut) {
						description = "ランク外";
					}
					
					if (material.materiaData.num > 0 && isAlreadyLimitBreak) {
						description = "限界突破済み";
					}
					
					if (isOverFreeLimitMateriaCount) {
						description = string.Format("{0}回使用済み", tmp.restrictedLimitMateriaCount);
					}

					if (isMajorCharacter) {
						description = "使用不可";
					}
					
					material.grayOutReason.text = description;
					material.grayOut.SetActive(true);
				}
				else if (material.materiaData.num == 0) {
					RegistUIButton(material.Hint, "OnLimitMaterialHintClicked", UIButtonMessage.Trigger.OnClick);
					material.Hint.SetActive(true);
				}
				else {
					// Unlike the rise list, there is no tutorial stop, so every usable row gets a
					// handler.
					RegistUIButton(child.gameObject, "OnMaterialClicked", UIButtonMessage.Trigger.OnClick);
				}
			}
		}		
	}

	void evolutionMaterialCreateObjects()
	{
		// Remove old one.
		foreach (Transform child in Material.EvolutionMaterial.MaterialBase.transform.parent.transform)
		{
			if (child.gameObject != Material.EvolutionMaterial.MaterialBase)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		// One clone per evolution record. The name is shown whole, without the marker cut used for
		// materia.
		for(int i=0, iLength=EvoMaterialList.userEvolutionMaterialData.Length; i < iLength; i++)
		{
			GameObject obj = NGUITools.AddChild(Material.EvolutionMaterial.MaterialBase.transform.parent.gameObject, Material.EvolutionMaterial.MaterialBase);
			if (obj != null)
			{
				EvolutionMaterialBaseController materialBase = obj.GetComponent<EvolutionMaterialBaseController>();
				materialBase.materiaData = EvoMaterialList.userEvolutionMaterialData[i];

				// img is used as a format string, with evolutionMaterialMstId as {0}. For example,
				// "emblem_{0}" with id 12 gives sprite "emblem_12", and an img without a
				// placeholder is used unchanged.
				materialBase.materialBckground.GetComponent<UISprite>().spriteName = string.Format(materialBase.materiaData.img, materialBase.materiaData.evolutionMaterialMstId);
				string color;
				// The owned count is shown in gold when above zero and in red when zero.
				if (materialBase.materiaData.num > 0)
				{
					color = "ffd11b";
				}
				else
				{
					color = "ff0000";
				}
				materialBase.noteLabel.text   = string.Format("所持数：[{0}]{1}[-]", color, materialBase.materiaData.num);
				materialBase.nameLabel.text = string.Format("{0}", materialBase.materiaData.name);

				obj.SetActive(true);
			}
		}

		// Build Material's contents.
		foreach (Transform child in Material.EvolutionMaterial.UIGrid.transform)
		{
			EvolutionMaterialBaseController material = child.gameObject.GetComponent<EvolutionMaterialBaseController>();
			
			if (material.materiaData != null)
			{
				if (material.materiaData.num == 0)
				{
					RegistUIButton(material.Hint, "OnEvolutionMaterialHintClicked", UIButtonMessage.Trigger.OnClick);
					material.Hint.SetActive(true);
				}
			}
			
			// Every grid child gets the row handler, including zero-owned rows whose Hint also has
			// one. Both paths open the same info popup.
			RegistUIButton(child.gameObject, "OnEvolutionMaterialClicked", UIButtonMessage.Trigger.OnClick);
		}		
	}

	private void BoostItemComplete()
	{
		// Called by iTween through the oncomplete name set in viewContents. It turns on the toggle
		// of the tab the marker reached and turns the other three off.
		iTweenMoving = false;
		Button1.GetComponent<UIToggle>().value = true;
		Button2.GetComponent<UIToggle>().value = Button3.GetComponent<UIToggle>().value = Button4.GetComponent<UIToggle>().value = false;
	}
	
	private void RizeMaterialComplete()
	{
		iTweenMoving = false;
		Button2.GetComponent<UIToggle>().value = true;
		Button1.GetComponent<UIToggle>().value = Button3.GetComponent<UIToggle>().value = Button4.GetComponent<UIToggle>().value = false;
	}
	
	private void LimitMaterialComplete()
	{
		iTweenMoving = false;
		Button3.GetComponent<UIToggle>().value = true;
		Button1.GetComponent<UIToggle>().value = Button4.GetComponent<UIToggle>().value = Button2.GetComponent<UIToggle>().value = false;
	}

	private void EvoMaterialComplete()
	{
		iTweenMoving = false;
		Button4.GetComponent<UIToggle>().value = true;
		Button1.GetComponent<UIToggle>().value = Button3.GetComponent<UIToggle>().value = Button2.GetComponent<UIToggle>().value = false;
	}

	void viewContents()
	{
		// Hiding all four panels and the shop button first leaves exactly one panel active
		// afterwards. The shop button returns only with the boost tab.
		BoostItem.Contents.SetActive(false);
		Material.RiseMaterial.Contents.SetActive(false);
		Material.LimitMaterial.Contents.SetActive(false);
		Material.EvolutionMaterial.Contents.SetActive(false);
		ShopButton.SetActive(false);

		// The rise and limit tabs stay hidden until materia is unlocked, except during the
		// first-materia tutorial.
		if (!TutorialManager.CanOpenMaterial() && !TutorialManager.IsFirstMaterial()) {
			Button2.SetActive(false);
			Button3.SetActive(false);
		}

		switch (contentType)
		{
			case ContentsType.BoostItem:
				iTweenMoving = true;
				// The marker moves to local x -4, 174, 352 or 532 over 0.5 s for tabs 1 to 4. The
				// completion method named here is looked up on this gameObject by name.
				iTween.MoveTo(ButtonMark, iTween.Hash("x", -4, "islocal", true, "time", 0.5f, "oncomplete", "BoostItemComplete", "oncompletetarget", gameObject));
				BoostItem.Contents.SetActive(true);
				ShopButton.SetActive(true);
				SubTitletLabel.GetComponent<UILabel>().text   = string.Format("使用すると一定時間[ff0000]取得経験値[-]を上昇させます");
				break;
			case ContentsType.RizeMaterial:
					{
					iTweenMoving = true;
					iTween.MoveTo(ButtonMark, iTween.Hash("x", 174, "islocal", true, "time", 0.5f, "oncomplete", "RizeMaterialComplete", "oncompletetarget", gameObject));
					Material.RiseMaterial.Contents.SetActive(true);
					SubTitletLabel.GetComponent<UILabel>().text   = string.Format("使用すると[ff0000]ステータス[-]を上昇させます(1個まで)");
				}
				break;
			case ContentsType.LimitMaterial:
					{
					iTweenMoving = true;
					iTween.MoveTo(ButtonMark, iTween.Hash("x", 352, "islocal", true, "time", 0.5f, "oncomplete", "LimitMaterialComplete", "oncompletetarget", gameObject));
					Material.LimitMaterial.Contents.SetActive(true);
					SubTitletLabel.GetComponent<UILabel>().text   = string.Format("使用すると[ff0000]ユニットを限界突破[-]させます(1回まで)");
				}
				break;
			case ContentsType.EvoMaterial:
				iTweenMoving = true;
				iTween.MoveTo(ButtonMark, iTween.Hash("x", 532, "islocal", true, "time", 0.5f, "oncomplete", "EvoMaterialComplete", "oncompletetarget", gameObject));
				Material.EvolutionMaterial.Contents.SetActive(true);
				SubTitletLabel.GetComponent<UILabel>().text   = string.Format("覚醒に使用する紋章の一覧です");
				break;
			// Unreachable for the four enum members; it mirrors the boost case.
			default:
				iTweenMoving = true;
				iTween.MoveTo(ButtonMark, iTween.Hash("x", -4, "islocal", true, "time", 0.5f, "oncomplete", "BoostItemComplete", "oncompletetarget", gameObject));
				BoostItem.Contents.SetActive(true);
				ShopButton.SetActive(true);
				SubTitletLabel.GetComponent<UILabel>().text   = string.Format("使用すると一定時間[ff0000]取得経験値[-]を上昇させます");
				break;
		}
	}
	

	public void OnButton1Clicked()
	{
		// The tab handlers only switch the visible panel. The lists are not rebuilt.
		contentType = ContentsType.BoostItem;
		viewContents();
	}

	public void OnButton2Clicked()
	{
		// Same unlock rule as viewContents, so clicks on the rise tab are ignored while it is
		// locked.
		if (TutorialManager.CanOpenMaterial() || TutorialManager.IsFirstMaterial()) {
			contentType = ContentsType.RizeMaterial;
			viewContents();
		}
	}
	
	public void OnButton3Clicked()
	{
		if (TutorialManager.CanOpenMaterial() || TutorialManager.IsFirstMaterial()) {
			contentType = ContentsType.LimitMaterial;
			viewContents();
		}
	}
	
	public void OnButton4Clicked()
	{
		contentType = ContentsType.EvoMaterial;
		viewContents();
	}

	/// <summary>
	/// Started by name from OnEnable, so the string there must match this method. It waits 0.5 s,
	/// then applies the given status to all four toggles.
	/// </summary>
	IEnumerator SwitchToggleComponentStatusDelay(bool status) {
		yield return new WaitForSeconds(0.5f);

		SwitchToggleComponentStatus(status);
	}

	/// <summary>
	/// Enables or disables only the UIToggle components; the buttons stay visible.
	/// </summary>
	public void SwitchToggleComponentStatus(bool status)
	{
		Button1.GetComponent<UIToggle>().enabled = status;
		Button2.GetComponent<UIToggle>().enabled = status;
		Button3.GetComponent<UIToggle>().enabled = status;
		Button4.GetComponent<UIToggle>().enabled = status;
	}

	public void OnShopButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask());
	}

	public void OnReturnButtonClicked()
	{
		// Goes back to unit detail when the page was opened to use materia on a unit, and to the
		// menu top otherwise.
		if (SendType == SEND_TYPE_USE_MATERIAL) {
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
		}
		else {
			Singleton<PageSwitchManager>.Instance.SwitchPage("menu_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new MenuPagePretask());
		}
	}

	//--------------------------------------
	// Rise Material Button Event
	//--------------------------------------
	public void OnMaterialClicked(GameObject sender)
	{
		// sender is the row itself, which carries the MaterialBaseController.
		MaterialBaseController materialBase = sender.GetComponent<MaterialBaseController>();
		SelectedMaterialId = materialBase.materiaData.materiaMstId;

		// The selection is stored in DataBase so that RequestArmMateria and
		// RequestLimitBreakWithMateria can read it once the confirm popup is accepted.
		MaterialSelectedModel model = ScriptableObject.CreateInstance<MaterialSelectedModel>();
		model.selectedMaterialData = materialBase.materiaData;
		DataBase.Instance.SetModel<MaterialSelectedModel>(model);

		MateriaPageParamModel mateParam = ScriptableObject.CreateInstance<MateriaPageParamModel>();
		mateParam.materiaType = materialBase.materiaData.type;
		DataBase.Instance.SetModel<MateriaPageParamModel>(mateParam);

		// In default mode a click hands off to the unit top page, where the stored models carry
		// the selection.
		if (SendType == SEND_TYPE_DEFAULT) {
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(2));
		}
		else {
			UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
			//texture
			if (model.selectedMaterialData.type == TYPE_LIMIT) {
				Texture2D _texture = this.getMaterialTexture(materialBase.materiaData.img);
				if (_texture != null) {
					Material.LimitMaterial.Confirm1ImgTexture.mainTexture = _texture;
				}

				Material.LimitMaterial.Confirm1Title.text   = string.Format("{0}", materialBase.materiaData.name);
				Material.LimitMaterial.Confirm1Explain.text = materialBase.materiaData.description;

				Material.LimitMaterial.Confirm1Popup.SetActive(true);
			}
			else if (model.selectedMaterialData.type == TYPE_RIZE) {
				// If the unit already has a materia (materia > 0), the exchange popup shows the
				// current one on the left and the chosen one on the right. Otherwise the plain
				// equip popup opens.
				if (selectedUnit.unitModel.materia > 0) { // Exchange material.
					Texture2D _texture = this.getMaterialTexture(selectedUnit.unitModel.materiaMst.img);
					if (_texture != null) {
						Material.RiseMaterial.Confirm1PopupLeftImgTexture.mainTexture = _texture;
					}
                    Material.RiseMaterial.Confirm1PopupLeftExplain.GetComponent<UILabel>().text = selectedUnit.unitModel.materiaMst.description;
					
					_texture = this.getMaterialTexture(materialBase.materiaData.img);
					if (_texture != null) {
						Material.RiseMaterial.Confirm1PopupRightImgTexture.mainTexture = _texture;
					}
                    Material.RiseMaterial.Confirm1PopupRightExplain.GetComponent<UILabel>().text = materialBase.materiaData.description;
					
					Material.RiseMaterial.Confirm1Popup.SetActive(true);
				}
				else { // Just equip.
					Texture2D _texture = this.getMaterialTexture(materialBase.materiaData.img);
						if (_texture != null) {
							Material.RiseMaterial.Confirm2ImgTexture.mainTexture = _texture;
						}
	
					Material.RiseMaterial.Confirm2Title.GetComponent<UILabel>().text = string.Format("{0}", materialBase.materiaData.name);
					Material.RiseMaterial.Confirm2Explain.GetComponent<UILabel>().text = materialBase.materiaData.description;
					Material.RiseMaterial.Confirm2Popup.SetActive(true);
				}
			}

			// Input is narrowed to the popup layer, and the footer is moved to the default layer,
			// until a close handler or a reply undoes both.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}
	
	//--------------------------------------
	// Boost Item Button Event
	//--------------------------------------
	public void OnBoostItemButtonClicked(GameObject sender)
	{
		BoostItemBaseController boostItemBase = sender.GetComponent<BoostItemBaseController>();

		// Uses the same priority as the row states. An active effect gets the usage note. A
		// similar effect in use opens the Confirm1 warning. None owned gets the shop hint, and
		// anything else gets the usage note.
		if (boostItemBase.boostItemInfoData.effectLimitDate > 0)
		{
			OpenInfoPopup(boostItemBase.boostItemInfoData, "[9f0101]※ブーストアイテムはパーティ選択から使用できます[-]");
		}
		else
		{
			if (boostItemBase.boostItemInfoData.useSimilarEffect)
			{
				BoostItem.Confirm1Popup.SetActive(true);
				if (NGUICamera != null)
				{
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				}
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			}
			else
			{
				if (boostItemBase.boostItemInfoData.num == 0)
				{
					OpenInfoPopup(boostItemBase.boostItemInfoData, "[9f0101]ブーストアイテムはショップで購入できるよ！[-]");
				}
				else
				{
					OpenInfoPopup(boostItemBase.boostItemInfoData, "[9f0101]※ブーストアイテムはパーティ選択から使用できます[-]");
				}
			}
		}
	}

	/// <summary>
	/// Fills the shared info popup's image, title and note from a boost record without opening it.
	/// </summary>
	private void SetBoost2PopupInfo(BoostItemInfoData boostItemInfoData)
	{
		var textureModel = TextureListModel.GetTextureModel("item/boost", boostItemInfoData.img + ".jpg");
		if (textureModel != null)
		{
			Texture2D _texture = textureModel.Texture;
			BoostItem.Confirm2ImgTexture.mainTexture = _texture;
		}
		
		BoostItem.Confirm2Title.GetComponent<UILabel>().text   = boostItemInfoData.name;
		BoostItem.Confirm2Explain.GetComponent<UILabel>().text = boostItemInfoData.note;
	}

	/// <summary>
	/// Resolves the boost texture, passing null when none is found, and hands the text to the
	/// general overload.
	/// </summary>
	private void OpenInfoPopup(BoostItemInfoData data, string info)
	{
		Texture2D _texture = null;
		var textureModel = TextureListModel.GetTextureModel("item/boost", data.img + ".jpg");
		if (textureModel != null)
		{
			_texture = textureModel.Texture;
		}

		string title   = data.name;
		string explain = data.note;

		OpenInfoPopup(title, explain, _texture, info);
	}

	/// <summary>
	/// Same as the boost version, but uses the material folder and the record's description.
	/// </summary>
	private void OpenInfoPopup(MateriaData data, string info)
	{
		Texture2D _texture = null;
		var textureModel = TextureListModel.GetTextureModel("item/material", data.img + ".jpg");
		if (textureModel != null)
		{
			_texture = textureModel.Texture;
		}
		
		string title   = data.name;
		string explain = data.description;
		
		OpenInfoPopup(title, explain, _texture, info);
	}

	/// <summary>
	/// The sprite is switched on and the texture off here because the general overload changes
	/// visibility only when it is given a texture.
	/// </summary>
	private void OpenInfoPopup(EvolutionMaterialData data)
	{
		BoostItem.Confirm2ImgSprite.GetComponent<UISprite>().spriteName = string.Format(data.img, data.evolutionMaterialMstId);
		BoostItem.Confirm2ImgTexture.gameObject.SetActive(false);
		BoostItem.Confirm2ImgSprite.gameObject.SetActive(true);

		string title   = data.name;
		string explain = data.description;
		string info    = "[9f0101]覚醒の紋章は曜日クエストで手に入るよ！[-]";
		
		OpenInfoPopup(title, explain, null, info);
	}

	/// <summary>
	/// Fills and opens the shared popup. With a null img, the texture or sprite state left by the
	/// previous call is kept.
	/// </summary>
	private void OpenInfoPopup(string title, string explain, Texture2D img, string info)
	{
		BoostItem.Confirm2Title.GetComponent<UILabel>().text   = title;
		BoostItem.Confirm2Explain.GetComponent<UILabel>().text = explain;
		if (img != null)
		{
			BoostItem.Confirm2ImgTexture.mainTexture = img;
			BoostItem.Confirm2ImgTexture.gameObject.SetActive(true);
			BoostItem.Confirm2ImgSprite.gameObject.SetActive(false);
		}
		
		BoostItem.Confirm2Info.GetComponent<UILabel>().text    = info;
		
		BoostItem.Confirm2Popup.SetActive(true);
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	public void OnBoostItemConfirm1PopupOkButtonClicked()
	{
		// Each close handler undoes what opening did: the popup is hidden, the camera takes
		// default-layer events again, and the footer returns to its own layer.
		if (BoostItem.Confirm1Popup != null)
		{
			BoostItem.Confirm1Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnBoostItemConfirm2PopupOkButtonClicked()
	{
		if (BoostItem.Confirm2Popup != null)
		{
			BoostItem.Confirm2Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnBoostItemConfirm3PopupOkButtonClicked()
	{
		if (BoostItem.Confirm3Popup != null)
		{
			BoostItem.Confirm3Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnRiseMaterialConfirm1PopupOkButtonClicked()
	{
		// Both equip popups confirm through this one request. The popups close only when the reply
		// arrives.
		RequestArmMateria();
	}
	
	public void OnRiseMaterialConfirm1PopupCancelButtonClicked()
	{
		if (Material.RiseMaterial.Confirm1Popup != null)
		{
			Material.RiseMaterial.Confirm1Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnRiseMaterialConfirm2PopupOkButtonClicked()
	{
		RequestArmMateria();
	}

	public void OnRiseMaterialConfirm2PopupCancelButtonClicked()
	{
		if (Material.RiseMaterial.Confirm2Popup != null)
		{
			Material.RiseMaterial.Confirm2Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnRiseMaterialConfirm3PopupBackButtonClicked()
	{
		if (Material.RiseMaterial.Confirm3Popup != null)
		{
			Material.RiseMaterial.Confirm3Popup.SetActive(false);
		}
		// After the result popup the page is left. It returns to unit detail in use mode;
		// otherwise the item list is reopened with default settings.
		if (SendType == SEND_TYPE_USE_MATERIAL) {
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
		}
		else {
			Singleton<PageSwitchManager>.Instance.SwitchPage("item_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ItemListPagePretask(ItemListPageController.SETTINGS_DEFAULT, SEND_TYPE_DEFAULT));
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnRiseMaterialConfirm4PopupOkButtonClicked()
	{
		if (Material.RiseMaterial.Confirm4Popup != null)
		{
			Material.RiseMaterial.Confirm4Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnRiseMaterialHintClicked(GameObject sender)
	{
		// Hint clicks are ignored during the first-materia tutorial.
		if (sender == null || TutorialManager.IsFirstMaterial()) {
			return;
		}

		// sender is the Hint object, and its parent row holds the MaterialBaseController.
		GameObject rootObj = sender.transform.parent.gameObject;
		MaterialBaseController matBase = rootObj.GetComponent<MaterialBaseController>();
		MateriaData data = matBase.materiaData;
		
		OpenInfoPopup(data, "[9f0101]ライズマテリアはフリークエストの報酬等で手に入るよ！[-]");
	}
	
	public void OnLimitMaterialConfirm1PopupOkButtonClicked()
	{
		// The limit popup stays open until OnReceiveLimitBreak closes it.
		RequestLimitBreakWithMateria();
	}

	public void OnLimitMaterialConfirm1PopupCancelButtonClicked()
	{
		if (Material.LimitMaterial.Confirm1Popup != null)
		{
			Material.LimitMaterial.Confirm1Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnLimitMaterialConfirm2PopupOkButtonClicked()
	{
		if (Material.LimitMaterial.Confirm2Popup != null)
		{
			Material.LimitMaterial.Confirm2Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	public void OnLimitMaterialConfirm3PopupOkButtonClicked()
	{
		if (Material.LimitMaterial.Confirm3Popup != null)
		{
			Material.LimitMaterial.Confirm3Popup.SetActive(false);
		}
		// Same exit as the rise result popup: unit detail in use mode, otherwise the item list
		// reopened with defaults.
		if (SendType == SEND_TYPE_USE_MATERIAL) {
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
		}
		else {
			Singleton<PageSwitchManager>.Instance.SwitchPage("item_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ItemListPagePretask(ItemListPageController.SETTINGS_DEFAULT, SEND_TYPE_DEFAULT));
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnLimitMaterialHintClicked(GameObject sender)
	{
		// Unlike the rise hint, this one is not blocked during the tutorial.
		if (sender == null) {
			return;
		}

		GameObject rootObj = sender.transform.parent.gameObject;
		MaterialBaseController matBase = rootObj.GetComponent<MaterialBaseController>();
		MateriaData data = matBase.materiaData;
		
		OpenInfoPopup(data, "[9f0101]リミットマテリアは夢幻迷宮の報酬等で手に入るよ！[-]");
	}

	public void OnEvolutionMaterialClicked(GameObject sender)
	{
		if (sender == null) {
			return;
		}

		// sender is the row itself here, while the hint handler below climbs to the parent row.
		EvolutionMaterialBaseController matBase = sender.GetComponent<EvolutionMaterialBaseController>();
		EvolutionMaterialData  data = matBase.materiaData;
		
		OpenInfoPopup(data);
	}
	
	public void OnEvolutionMaterialHintClicked(GameObject sender)
	{
		if (sender == null) {
			return;
		}
		
		// sender is the Hint object; its parent carries the data.
		GameObject rootObj = sender.transform.parent.gameObject;
		EvolutionMaterialBaseController  matBase = rootObj.GetComponent<EvolutionMaterialBaseController>();
		EvolutionMaterialData data = matBase.materiaData;
		
		OpenInfoPopup(data);
	}
	
	
	public void OnEvolutionMaterialConfirm1PopupOkButtonClicked()
	{
		if (Material.EvolutionMaterial.Confirm1Popup != null)
		{
			Material.EvolutionMaterial.Confirm1Popup.SetActive(false);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	private void RequestArmMateria()
	{
		UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
		MaterialSelectedModel selectedMaterial = DataBase.Instance.GetModel<MaterialSelectedModel>();

		// The fourth argument is concatenated before formatting. For example, unitDataId 15 and
		// materiaMstId 7 give "/unit/armMateria?unit_data_id=15&materia_mst_id=7".
		MsgPackDataAPI c = MsgPackDataAPI.CreateConnection<UnitArmMateriaRes>(string.Format("{0}{1}{2}{3}", "/unit/armMateria?", "unit_data_id=", selectedUnit.unitModel.unitDataId, "&materia_mst_id=" + selectedMaterial.selectedMaterialData.materiaMstId), (res) =>
        {
			OnReceiveArmMateriaResult(res);
		});
		
		// The request starts here, and its reply arrives later through the callback above.
		Singleton<BasicConnectionUtility>.Instance.StartConnection(c);
	}
	
	private void OnReceiveArmMateriaResult(UnitArmMateriaRes res)
	{
		// Both equip popups close and input is restored whether or not the server succeeded. On
		// failure only a warning is logged, leaving the user on the list.
		Material.RiseMaterial.Confirm1Popup.SetActive(false);
		Material.RiseMaterial.Confirm2Popup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		if (res.header.IsSuccess()) {
			MaterialSelectedModel material = DataBase.Instance.GetModel<MaterialSelectedModel>();
			
			var textureModel = TextureListModel.GetTextureModel("item/material", material.selectedMaterialData.img + ".jpg");
			if (textureModel != null)
			{
				Texture2D _texture = textureModel.Texture;
				Material.RiseMaterial.Confirm3MaterialImgTexture.mainTexture = _texture;
			}
            Material.RiseMaterial.Confirm3MaterialName.GetComponent<UILabel>().text = material.selectedMaterialData.name;
            Material.RiseMaterial.Confirm3MaterialDescription.GetComponent<UILabel>().text = material.selectedMaterialData.description;
			
			// The result popup narrows input to the popup layer again; its back button leaves the
			// page.
			Material.RiseMaterial.Confirm3Popup.SetActive(true);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

			// The returned unit data replaces the selected unit's model, so the pages opened next
			// read the updated unit.
			DataBase.Instance.SetModel<UnitArmMateriaModel>(res.armMateria);

			UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
			selectedUnit.unitModel = res.armMateria.unitData;
			DataBase.Instance.SetModel<UnitSelectedModel>(selectedUnit);

			// Drops the cached PartyModel[] entry from DataBase after the unit changed.
			unsetModel();
		}
		else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void RequestLimitBreakWithMateria()
	{
		UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
		MaterialSelectedModel selectedMaterial = DataBase.Instance.GetModel<MaterialSelectedModel>();

	    // Built like the arm request, for example
	    // "/unit/limitBreak?unit_data_id=15&materia_mst_id=7".
	    MsgPackDataAPI c = MsgPackDataAPI.CreateConnection<LimitBreakRes>(string.Format("{0}{1}{2}{3}", "/unit/limitBreak?", "unit_data_id=", selectedUnit.unitModel.unitDataId, "&materia_mst_id=" + selectedMaterial.selectedMaterialData.materiaMstId), (res) =>
        {
			OnReceiveLimitBreak(res);
        });
		
		Singleton<BasicConnectionUtility>.Instance.StartConnection(c);
	}

    private void OnReceiveLimitBreak(LimitBreakRes res)
    {
        // As with the arm reply, the confirm popup closes and input is restored before the result
        // is checked.
        Material.LimitMaterial.Confirm1Popup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        if (res.header.IsSuccess())
        {
            UnitSelectedModel unitModel = DataBase.Instance.GetModel<UnitSelectedModel>();

            // A new card is cloned under Confirm3UnitBase on each success.
            GameObject obj = NGUITools.AddChild(Material.LimitMaterial.Confirm3UnitBase, Material.UnitBase);
            UnitBaseController unitBase = obj.GetComponent<UnitBaseController>();
            if (unitBase != null)
            {
                unitBase.UnitModel = unitModel.unitModel;
                unitBase.Init();
                obj.SetActive(true);
            }

            // The denominator is fixed at 4. For example, before 1 and after 2 reads "1/4->2/4".
            Material.LimitMaterial.Confirm3LimitBreakLevel.text = string.Format("{0}/4->{1}/4", res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel, res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel);

            // Max level is defaultMaxLevel + addLevel × limitBreakLevel on each side. For example,
            // 50 + 5×1 = 55 before and 50 + 5×2 = 60 after shows "+5".
            int maxLv = res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel * res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel;
            int pastMaxLv = res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.defaultMaxLevel + res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.addLevel * res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel;
            Material.LimitMaterial.Confirm3MaxLevel.text = string.Format("+{0}", maxLv - pastMaxLv);

            // Each stat is shown as the after value minus the before value, with a plus sign
            // prefixed.
            Material.LimitMaterial.Confirm3Attack.text  = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.attack - res.limitBreak.limitBreakInfo.beforeUnitDetail.attack);
            Material.LimitMaterial.Confirm3Defence.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.defense - res.limitBreak.limitBreakInfo.beforeUnitDetail.defense);
            Material.LimitMaterial.Confirm3Hp.text      = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.hp - res.limitBreak.limitBreakInfo.beforeUnitDetail.hp);

            Material.LimitMaterial.Confirm3Popup.SetActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

			UnitSelectedModel selectedUnit = DataBase.Instance.GetModel<UnitSelectedModel>();
			selectedUnit.unitModel = res.limitBreak.unitData;
			DataBase.Instance.SetModel<UnitSelectedModel>(selectedUnit);
			
			// SetAtlasTexture reruns after the selected unit has been replaced.
			SetAtlasTexture();
			
			unsetModel();
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    void onError( string error, APIRequestBase api ){
        // Registered in Awake. When any API reports an error, every pending call is ended; nothing
        // happens when none is pending.
        if( Singleton<APIManager>.Instance.GetApiNum() > 0 ){
            Singleton<APIManager>.Instance.FinishAllApi();
        }
    }

	void OnDestroy()
	{
	}

	/// <summary>
	/// Returns null when no texture model matches, so callers keep the existing image.
	/// </summary>
	private Texture2D getMaterialTexture(string img)
	{
		Texture2D _texture = null;
		var textureModel = TextureListModel.GetTextureModel("item/material", img + ".jpg");
		if (textureModel != null)
		{
			_texture = textureModel.Texture;
		}

		return _texture;
	}
	
	private void unsetModel()
	{
		// Called after either successful reply.
		DataBase.Instance.DeleteModel<PartyModel[]>();
	}
}
