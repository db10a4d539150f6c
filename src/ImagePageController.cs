/*
 * Shows a full-size unit image picked from either the player info model or the selected-unit
 * model, according to the static dataType read when the page is enabled. OnEnable loads the
 * texture, Update resizes the drag panel's clip area every frame to follow the camera zoom, and
 * the return button blocks input before switching back to the previous page.
 */
using UnityEngine;

public class ImagePageController : UIControllerBase
{
    public enum DataType
    {
        Playerinfo,
        UnitSelected
    };

    /// <summary>
    /// Static, so a caller must set it before this page's OnEnable runs; only Playerinfo is tested,
    /// any other value takes the selected-unit branch.
    /// </summary>
    public static ImagePageController.DataType dataType {get; set;}
    public GameObject ReturnButton;
    public UITexture ImageTexture;
    public UIPanel DragPanel;
    public Camera DragCamera;
    public GameObject FrontCamera;
    public int MaxClipX;
    public int MaxClipY;

    void Awake()
    {
        if (ReturnButton != null) {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    void Update()
    {
        int heightImage = ImageTexture.mainTexture.height;
        int widthImage = ImageTexture.mainTexture.width;

        float zoomMax = DragCamera.GetComponent<PinchZoom>().zoomMax;
        float zoomMin = DragCamera.GetComponent<PinchZoom>().zoomMin;

        float result = Mathf.InverseLerp(zoomMin, zoomMax, DragCamera.orthographicSize);

        // Clip height is 640 times the camera's orthographic size, and width keeps the screen
        // aspect; for a 1280x720 screen at size 1 that is 1280*640/720 ≈ 1137.8 by 640.
        DragPanel.clipRange = new Vector4(DragPanel.clipRange.x, DragPanel.clipRange.y, (Screen.width * 640 * DragCamera.orthographicSize) / Screen.height, 640f * DragCamera.orthographicSize);
    }
    
    void OnEnable()
    {
        if (dataType == DataType.Playerinfo)
        {
            MenuPlayerinfoModel playerInfoModel = Singleton<DataBase>.Instance.GetModel<MenuPlayerinfoModel>();
            // With no model the method returns and the texture keeps whatever it held before.
            if (playerInfoModel == null)
                return;
            TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", playerInfoModel.leaderUnitData.unitMst.img + ".png");
            
            if (textureModel != null)
            {
                ImageTexture.mainTexture = textureModel.Texture;
            }
        }
        else {
            UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            if(unitSelectedModel == null)
                return;
            TextureModel textureModel = null;

            // The first non-null source wins: owned unit, then collection detail, then unit
            // master; if none match, the texture is left unchanged.
            if (unitSelectedModel.unitModel != null) {
                textureModel = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.unitModel.unitMst.img + ".png");
            } else if (unitSelectedModel.collectionModel != null && unitSelectedModel.collectionModel.unitDetail != null) {
                textureModel = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.collectionModel.unitDetail.img + ".png");
            } else if (unitSelectedModel.unitMstModel != null) {
                textureModel = TextureListModel.GetTextureModel("unit/full", unitSelectedModel.unitMstModel.img + ".png");
            }

            if (textureModel != null)
            {
                ImageTexture.mainTexture = textureModel.Texture;
            }
        }
    }

    public void OnReturnButtonClicked()
    {
        // The collider and both cameras' event masks are switched off so further clicks cannot
        // start a second page switch.
        ReturnButton.GetComponent<BoxCollider>().enabled = false;
        if (FrontCamera != null) FrontCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        if (DragCamera != null) DragCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        string returnPage = PageRoot.PopHistory();
        // An empty history falls back to the player info page.
        if(returnPage == null)
            returnPage = "menu_playerinfo_page";

        Singleton<PageSwitchManager>.Instance.SwitchPage(returnPage, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
    }
}
