using UnityEngine;

/// <summary>
/// The game scene's controller.
/// </summary>
public class GameController : MonoBehaviour
{
	//singleton
	public static GameController Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Leaves the game for the menu scene.
	/// </summary>
	public void Quit()
	{
		ConstantObj.Instance.LoadLevel(ConstantObj.MenuSceneName);
	}
}
