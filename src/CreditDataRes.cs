using UniLinq;
using UnityEngine;


public  class CreditDataRes : BaseMsgPackDataRes
{
	public CreditDataModel credits;
	public CopyrightsDataModel copyrights;
}
