/*
 * Response carrying one MaintenanceModel in maintenance.
 */
using UniLinq;
using UnityEngine;


public  class MaintenanceRes : BaseMsgPackDataRes
{
	public MaintenanceModel maintenance;
}
