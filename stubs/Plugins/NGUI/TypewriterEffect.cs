// Stand-in for NGUI's TypewriterEffect: shows its label's text a character at a time, then removes itself.
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 40;

	UILabel mLabel;
	string mText;
	int mOffset;
	float mNextChar;

	void Update()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<UILabel>();
			mText = mLabel.text;
			mLabel.text = "";
		}
		if (mOffset >= mText.Length)
		{
			Destroy(this);
			return;
		}
		if (mNextChar > Time.time) return;
		mLabel.text = mText.Substring(0, ++mOffset);
		mNextChar = Time.time + 1f / Mathf.Max(1, charsPerSecond);
	}
}
