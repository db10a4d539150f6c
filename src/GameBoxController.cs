/*
 * A single store-link card in the maintenance list. The owner fills in its labels, icon and URLs,
 * and the download button opens the Android URL.
 */
using UnityEngine;

public class GameBoxController : MonoBehaviour
{
	[System.Serializable]
	public class StoreUrl
	{
		public string iOS;
		public string Android;
	};

	public UILabel labelGameName;
	public UILabel labelDescription;
	public UITexture textureIcon;

	[HideInInspector]
	public StoreUrl	storeUrl;

	void Start ()
	{

	}
	
	void Update ()
	{

	}
	
	public void OnDownloadButtonClicked ()
	{
		Application.OpenURL (storeUrl.Android);
	}
}
