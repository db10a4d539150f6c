/*
 * Holds the UI references for a boost item entry and runs a one-second countdown on a limit time
 * that other code reads through GetLimitTime.
 */
using UnityEngine;
using System.Collections;

public class BoostItemBaseController : MonoBehaviour {

    public BoostItemInfoData boostItemInfoData;

    public UITexture BoostItemTexture;
    public UILabel NameLabel;
    public UILabel NoteLabel;
    public GameObject Note;
    public GameObject Hint;
    public GameObject Wait;

    //制限時間関連
    public GameObject Timer;
    public UILabel TimerLabel;

	private long limitTime = 0;

	// Use this for initialization
	void Awake()
	{
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	public long GetLimitTime()
	{
		return limitTime;
	}

	/// <summary>
	/// Only takes effect while the stored time is zero, so a running countdown is not restarted or
	/// doubled.
	/// </summary>
	public void SetLimitTime(long limitTime)
	{
		if( this.limitTime == 0 ) {
			this.limitTime = limitTime;
			StartCoroutine( CountDown() );
		}
	}

	IEnumerator CountDown()
	{
		// Each second lowers the count by one until it reaches zero, so a start value of 5 ends
		// after about five seconds.
		while( limitTime > 0 ) {
			yield return new WaitForSeconds(1.0f);
			limitTime--;
			if(limitTime == 0) {
				limitTime = 0;
			}
		}
	}
}
