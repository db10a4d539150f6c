/*
 * Shows the linked slider's 0–1 value as a whole percent, rounded up, so 0.421 shows 43.
 */
using UnityEngine ;

public class SliderUpdate : MonoBehaviour {

	public GameObject Slider;
	
	public void UpdateLabel()
	{
		if(Slider != null)
		{
			float value = Slider.GetComponent<UISlider>().value;
			GetComponent<UILabel>().text = ""+ Mathf.Ceil(value*100); 
		}
	}
}
