/*
 * Response carrying one MonthlyPaidModel in monthlyPaid.
 */
using UniLinq;
using UnityEngine;

public  class MonthlyPaidRes : BaseMsgPackDataRes
{
    public MonthlyPaidModel monthlyPaid;
}
