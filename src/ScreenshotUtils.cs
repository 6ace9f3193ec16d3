using UnityEngine;
using System.IO;

/// <summary>
/// Where layouts' screenshots are kept, and taking the current layout's screenshot.
/// </summary>
public class ScreenshotUtils : MonoBehaviour
{
	//singleton
	public static ScreenshotUtils Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The screenshot of the current player's local layout a_buildIndex.
	/// </summary>
	public string GetScreenshotLocation(int a_buildIndex)
	{
		return GetScreenshotFolder() + ConstantObj.Instance.BuildNameString(a_buildIndex) + ConstantObj.Instance.m_screenshotFileExt;
	}

	/// <summary>
	/// An online layout's screenshot is named by its online id, a local one as its save file.
	/// </summary>
	public string GetScreenshotLocation(Build a_build, bool a_online)
	{
		string name = a_online ? a_build.GetOnlineID().ToString() : ConstantObj.Instance.BuildNameString(a_build);
		return GetScreenshotFolder() + name + ConstantObj.Instance.m_screenshotFileExt;
	}

	public void TakeScreenshot(Camera a_camera)
	{
		Build build = ConstantObj.Instance.GetCurrentBuild();
		Texture2D texture = new Texture2D(a_camera.pixelWidth, a_camera.pixelHeight);
		File.WriteAllBytes(GetScreenshotLocation(build, !build.IsLocal()), texture.EncodeToPNG());
	}

	private string GetScreenshotFolder()
	{
		return Application.persistentDataPath + "/" + ConstantObj.Instance.m_screenshotsFolder + "/";
	}
}
