using System;
using UnityEngine;

/// <summary>
/// Runs an action only when the game's server can be reached.
/// </summary>
public static class ConnectionUtils
{
	/// <summary>
	/// Asks the server's "ping" address; on an answer runs onConnected, otherwise onNoConnection,
	/// or logs "No connection" when there is none.
	/// </summary>
	public static void PerformWithConnection(Action onConnected, Action onNoConnection = null)
	{
		WWW www = new WWW(EndPoints.GetPingUrl());
		while(!www.isDone) {}

		if(string.IsNullOrEmpty(www.error))
		{
			onConnected();
		}
		else if(onNoConnection != null)
		{
			onNoConnection();
		}
		else
		{
			Debug.Log("No connection");
		}
	}
}
