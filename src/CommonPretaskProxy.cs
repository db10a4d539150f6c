/*
 * Gathers connection tasks and, when started, starts each one in the order added and moves its
 * reported number of API requests into this task.
 */
using System.Collections.Generic;


public  class CommonPretaskProxy : ConnectionTask
{
	List<ConnectionTask> pretaskList = new List<ConnectionTask>();

	public void AddPreTask(ConnectionTask preTask)
	{
		pretaskList.Add(preTask);
	}

	public override void OnStartConnection()
	{
		foreach (var t in pretaskList)
		{
			t.OnStartConnection();
			for (int i = t.GetAPINum(); i > 0; i--)
			{
				var apiRequest = t.GetNextAPI();
				AddApiRequest(apiRequest);
			}
		}
	}
}
