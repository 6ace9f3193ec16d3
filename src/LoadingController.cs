using UnityEngine;

/// <summary>
/// The loading scene's controller: a stored layout is loaded from its file, else the scene asked
/// for comes next.
/// </summary>
public class LoadingController : MonoBehaviour
{
	void Start()
	{
		if (ConstantObj.Instance.LoadFromFile())
		{
			ConstantObj.Instance.SetLoadFromFile(false);
			ConstantObj.Instance.LoadBuildFromFile(ConstantObj.Instance.GetCurrentBuildFilename(ConstantObj.Instance.LoadFromFileIsOnlineBuild()));
		}
		else
		{
			ConstantObj.Instance.LoadNextScene();
		}
	}
}
