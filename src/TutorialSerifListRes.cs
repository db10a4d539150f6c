/*
 * Response carrying one SerifListModel, the same payload type as SerifListRes.
 */
using UnityEngine;


public class TutorialSerifListRes : BaseMsgPackDataRes
{
    public SerifListModel serifList;
}
