using UnityEngine;

/// <summary>
/// The game scene's camera, reached through its Camera component.
/// </summary>
public class WorldCamera : MonoBehaviour
{
	//singleton
	public static WorldCamera Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}
}
