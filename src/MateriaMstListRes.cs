/*
 * Response carrying one MateriaMstListModel in materiaMstList.
 */
using UniLinq;
using UnityEngine;


public class MateriaMstListRes : BaseMsgPackDataRes
{
    public MateriaMstListModel materiaMstList;
}
