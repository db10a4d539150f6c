/*
 * Response carrying one NextStoryDataModel in nextStoryData.
 */
using UniLinq;
using UnityEngine;


public  class NextStoryDataRes : BaseMsgPackDataRes
{
	public NextStoryDataModel nextStoryData;
}
