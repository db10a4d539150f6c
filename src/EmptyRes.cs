/*
 * Adds no fields to BaseMsgPackDataRes; only the base response members exist here.
 */
using UniLinq;
using UnityEngine;


public  class EmptyRes : BaseMsgPackDataRes
{
}
