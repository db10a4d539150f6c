/*
 * Response whose storyTitle field holds one StoryMstModel.
 */
using UniLinq;
using UnityEngine;


public  class StoryTitleRes : BaseMsgPackDataRes
{
	public StoryMstModel storyTitle;
}
