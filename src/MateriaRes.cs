/*
 * Response carrying one UserMateriaDataModel in userMateriaData.
 */
using UniLinq;
using UnityEngine;


public class MateriaRes : BaseMsgPackDataRes
{
    public UserMateriaDataModel userMateriaData;
}
