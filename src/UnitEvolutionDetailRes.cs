/*
 * Response carrying one UnitEvolutionDetailModel in evolution.
 */
using UniLinq;
using UnityEngine;


public  class UnitEvolutionDetailRes : BaseMsgPackDataRes
{
	public UnitEvolutionDetailModel evolution;
}
