/*
 * Response carrying one UnitArmMateriaModel in armMateria.
 */
using UniLinq;
using UnityEngine;


public  class UnitArmMateriaRes : BaseMsgPackDataRes
{
	public UnitArmMateriaModel armMateria;
}
