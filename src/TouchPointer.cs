/*
 * Draws tap and drag effects at the pointer and survives scene loads. Awake creates both prefabs
 * as hidden children on this object's layer. A single-touch press places and shows both effects,
 * and while the press holds, the drag effect follows the pointer. A release, or any touch count
 * other than one, ends the press.
 */
using UnityEngine;

public class TouchPointer : MonoBehaviour {

    public GameObject TouchEffectPrefab;
    public GameObject DragEffectPrefab;
    public Camera camera;
	/// <summary>
	/// These flags are static, so every TouchPointer instance shares them.
	/// </summary>
	static bool isPressed = false;
	static bool isDragging = false;
	static bool showEffect = true;
	GameObject _touch;
	GameObject _drag;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		if (camera == null)
		{
			// Falls back to the camera of a UICamera found in the scene.
			camera = ((UICamera)FindObjectOfType(typeof(UICamera))).camera;
		}
		if (TouchEffectPrefab != null)
		{
			_touch = Instantiate(TouchEffectPrefab) as GameObject;
			_touch.transform.parent = transform;
			_touch.transform.localPosition = Vector3.zero;
			_touch.transform.localRotation = Quaternion.identity;
			_touch.transform.localScale = Vector3.one;
			LayerManager.ChangeLayerRecursively(_touch.transform, gameObject.layer);
			_touch.SetActive(false);
		}
		
		
		if (DragEffectPrefab != null)
		{
			_drag = Instantiate(DragEffectPrefab) as GameObject;
			_drag.transform.parent = transform;
			_drag.transform.localPosition = Vector3.zero;
			_drag.transform.localRotation = Quaternion.identity;
			_drag.transform.localScale = Vector3.one;
			LayerManager.ChangeLayerRecursively(_drag.transform, gameObject.layer);
			_drag.SetActive(false);
		}
	}

	void Update () {
		Vector3 touchPosition = camera.ScreenToWorldPoint(Input.mousePosition);
		if (isPressed && Input.anyKey)
		{
			_drag.transform.position = touchPosition;
			isDragging = true;
		}

		if (Input.GetButtonDown("Fire1") && Input.touchCount == 1){
			_touch.transform.position = touchPosition;
			_touch.SetActive(false);
			// Each tap turns the effect off and then on again. It stays hidden when showEffect is
			// false or timeScale is 0.01 or below.
			if(showEffect && Time.timeScale > 0.01f){
				_touch.SetActive(true);
			}				
			_drag.SetActive(false);
			_drag.transform.position = touchPosition;
			if(showEffect && Time.timeScale > 0.01f){
				_drag.SetActive(true);
			}				
			isPressed = true;
		}
		
		if (Input.GetButtonUp("Fire1") || Input.touchCount != 1)
		{
			isDragging = false;
			isPressed = false;
		}
	}
	
	
}
