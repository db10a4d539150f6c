/*
 * Credit text stored as one string array per role, from planning, design and programming to sound,
 * voice actors, marketing, quality assurance and special thanks, plus positionsList. Each role is
 * a separate serialized field, so a new role needs a new field.
 */
using UnityEngine;

public class CreditDataModel : ScriptableObject
{
	public string[] animationCreated;
	public string[] arranged;
	public string[] backgroundDesigned;
	public string[] battleDirected;
	public string[] characterDesigned;
	public string[] characterMaking;
	public string[] creativeManaged;
	public string[] designed;
	public string[] direction;
	public string[] effectDesigned;
	public string[] mainCharacterDesigned;
	public string[] mainComposed;
	public string[] mainDesigned;
	public string[] mainVoiceActor;
	public string[] marketing;
	public string[] movieCreated;
	public string[] planning;
	public string[] positionsList;
	public string[] programmed;
	public string[] projectManager;
	public string[] qualityAssurance;
	public string[] serverBasementEnginnering;
	public string[] soundCreated;
	public string[] specialThanks;
	public string[] voiceActor;
}
