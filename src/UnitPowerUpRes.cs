/*
 * Response carrying one UnitPowerUpDetailModel in powerUp.
 */
using UniLinq;
using UnityEngine;


public  class UnitPowerUpRes : BaseMsgPackDataRes
{
	public UnitPowerUpDetailModel powerUp;
}
