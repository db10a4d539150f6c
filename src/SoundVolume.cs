/*
 * Serializable volume settings per sound channel, each defaulting to 1.0, plus a mute flag.
 */
using UnityEngine;

[System.Serializable()]
public class SoundVolume {

	public bool Mute = false;

	public float BGM = 1.0f;
	public float ENV = 1.0f;
	public float SE = 1.0f;
	public float VOICE = 1.0f;

	public SoundVolume(){

	}

	public void Init(){
		BGM = 1.0f;
		ENV = 1.0f;
		SE = 1.0f;
		Mute = false;
	}
}
