using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Logs the game's events; there is no analytics service here, so each event and its parameters
/// are written to the log.
/// </summary>
public class StatsController : MonoBehaviour
{
	//singleton
	public static StatsController Instance { get; private set; }

	void Awake()
	{
		if (Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LogEventWithParameters(string a_name, Dictionary<string, string> a_parameters)
	{
		string text = "Event " + a_name + ":";
		foreach (KeyValuePair<string, string> parameter in a_parameters)
		{
			text += " " + parameter.Key + "=" + parameter.Value;
		}

		Debug.Log(text);
	}
}
