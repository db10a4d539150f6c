/*
 * A tutorial step type that adds no members to TutorialStepBase.
 */
using UnityEngine;

public class TutorialStoryStep : TutorialStepBase
{
}
