/*
 * Shows one of five panels by menu status and fills three scroll lists: stored players, the
 * current player's stored layouts, and online layouts with their downloaded copies. Players and
 * local layouts come from ConstantObj; online layouts come from layout server JSON, and downloaded
 * copies from cached info files read back through the same LoadOnlineLayouts parser. Online and
 * downloaded entries share one grid but separate lists, so a new search replaces only the online
 * ones. Screenshots and layout files are fetched with WWW coroutines, and a finished download
 * refreshes the downloaded list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// The main menu: one panel for each menu status, the lists of players, local layouts and online
/// layouts, and the online layouts' screenshots and downloads.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public enum OnlineLayoutListing
	{
		NEWEST,
		BEST
	}

	/// <summary>
	/// Values index the panels array in ChangeMenuStatus, so their order must match m_panelMain
	/// through m_panelLayoutDisplay.
	/// </summary>
	public enum MenuStatus
	{
		MAIN,
		PLAYERS,
		LAYOUTS,
		ONLINE_LAYOUTS,
		LAYOUT_DISPLAY
	}

	// In the order of MenuStatus.
	public PanelBase m_panelMain;
	public PanelBase m_panelPlayers;
	public PanelBase m_panelLayouts;
	public PanelBase m_panelOnlineLayouts;
	public PanelBase m_panelLayoutDisplay;

	public GameObject m_playerGrid;
	public GameObject m_buildGrid;
	public GameObject m_buildOnlineGrid;

	public GameObject m_uploadProgress;
	public GameObject m_onlineSearchingProgress;

	public UITexture m_screenshotDisplay;

	private MenuStatus m_menuStatus = MenuStatus.MAIN;
	private MenuStatus m_previousMenuStatus = MenuStatus.MAIN;

	/// <summary>
	/// Entries each list owns; ClearListItems destroys their objects before a refresh.
	/// </summary>
	private List<ListItemPlayer> m_listItemPlayers = new List<ListItemPlayer>();
	private List<ListItemBuild> m_listItemBuilds = new List<ListItemBuild>();
	private List<ListItemBuild> m_listItemBuildsOnline = new List<ListItemBuild>();
	private List<ListItemBuild> m_listItemBuildsOnlineLocal = new List<ListItemBuild>();

	//singleton
	public static MainMenu Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// A player must exist before the lists fill, as RefreshBuildScrollList reads the current
		// player's id.
		if (ConstantObj.Instance.GetCurrentPlayer() == null)
		{
			ConstantObj.Instance.CreatePlayer();
		}

		ChangeMenuStatus(MenuStatus.MAIN);

		RefreshPlayerScrollList();
		RefreshBuildScrollList();
		RefreshBuildOnlineScrollList();
	}

	public void ChangeMenuStatus(MenuStatus a_status)
	{
		// Recorded even when the status does not change, so showing MAIN twice makes MAIN the
		// previous status.
		m_previousMenuStatus = m_menuStatus;
		m_menuStatus = a_status;

		PanelBase[] panels = { m_panelMain, m_panelPlayers, m_panelLayouts, m_panelOnlineLayouts, m_panelLayoutDisplay };
		for (int i = 0; i < panels.Length; i++)
		{
			// For LAYOUTS (2), panels[2], m_panelLayouts, is shown and the other four are hidden
			// and deactivated.
			if (i == (int)a_status)
			{
				panels[i].Show();
			}
			else
			{
				panels[i].Hide(true);
			}
		}
	}

	public void ChangeMenuStatusDelay(MenuStatus a_status, float a_delay)
	{
		StartCoroutine(ProcessChangeMenuStatusDelay(a_status, a_delay));
	}

	/// <summary>
	/// WaitForSeconds counts scaled time; calls made close together are not cancelled, so the last
	/// one to end sets the status.
	/// </summary>
	IEnumerator ProcessChangeMenuStatusDelay(MenuStatus a_status, float a_delay)
	{
		yield return new WaitForSeconds(a_delay);

		ChangeMenuStatus(a_status);
	}

	public MenuStatus GetPreviousMenuStatus()
	{
		return m_previousMenuStatus;
	}

	/// <summary>
	/// One entry for each stored player that is not hidden.
	/// </summary>
	public void RefreshPlayerScrollList()
	{
		ClearListItems(m_listItemPlayers);

		// The index is the player's id; hidden indices are skipped, so entry names such as "Player
		// 0", "Player 2" can have gaps.
		for (int i = 0; i < ConstantObj.Instance.GetPlayerIndexCount(); i++)
		{
			if (!ConstantObj.Instance.IsPlayerHidden(i))
			{
				Player player = new Player();
				player.SetID(i);
				ConstantObj.Instance.LoadPlayerAttributes(player);

				ListItemPlayer item = AddListItem(m_playerGrid, "Player " + i).AddComponent<ListItemPlayer>();
				item.Setup(player);
				m_listItemPlayers.Add(item);
			}
		}
	}

	/// <summary>
	/// One entry for each stored layout of the current player that is not hidden.
	/// </summary>
	public void RefreshBuildScrollList()
	{
		ClearListItems(m_listItemBuilds);

		Player player = ConstantObj.Instance.GetCurrentPlayer();
		for (int i = 0; i < ConstantObj.Instance.GetBuildIndexCountOnCurrentPlayer(); i++)
		{
			if (!ConstantObj.Instance.IsBuildHidden(player.GetID(), i))
			{
				Build build = new Build(Build.BuildStatus.LOCAL);
				build.SetID(i);
				ConstantObj.Instance.LoadBuildAttributes(player, build);
				build.SetOnlineID(ConstantObj.Instance.GetLocalBuildsOnlineID(player, build));

				AddListItemBuild(m_buildGrid, "Layout " + i, build, m_listItemBuilds);
			}
		}
	}

	/// <summary>
	/// One entry for each downloaded copy of an online layout, read from its cached info.
	/// </summary>
	public void RefreshBuildOnlineScrollList()
	{
		// Only downloaded entries are cleared, once before the loop, since LoadOnlineLayouts with
		// ONLINE_LOCAL adds without clearing.
		ClearListItems(m_listItemBuildsOnlineLocal);

		// Each cache file is parsed as search results, so one file may add several entries.
		foreach (string file in Directory.GetFiles(ConstantObj.Instance.GetBuildFolder(), "*" + ConstantObj.Instance.m_localCacheExt))
		{
			LoadOnlineLayouts(File.ReadAllText(file), Build.BuildStatus.ONLINE_LOCAL);
		}
	}

	/// <summary>
	/// Adds an entry for each layout in a_json, in the form of the layout server's search results;
	/// a search's results replace the previous ones.
	/// </summary>
	public void LoadOnlineLayouts(string a_json, Build.BuildStatus a_status)
	{
		if (a_status == Build.BuildStatus.ONLINE)
		{
			ClearListItems(m_listItemBuildsOnline);
		}

		// as gives null when the top level is not a JSON object; then nothing is added, but the
		// searching label is still hidden.
		Dictionary<string, object> dict = MiniJSON.Json.Deserialize(a_json) as Dictionary<string, object>;
		if (dict != null && dict.ContainsKey("data"))
		{
			// Expected shape:
			// {"data":{"layouts":[{"count":"2","layout0":[{...}],"layout1":[{...}]}]}}, numbers as
			// strings; another shape throws a cast or missing-key exception.
			Dictionary<string, object> layouts = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)dict["data"])["layouts"])[0];
			int count = int.Parse((string)layouts["count"]);
			for (int i = 0; i < count; i++)
			{
				Dictionary<string, object> info = (Dictionary<string, object>)((List<object>)layouts["layout" + i])[0];

				Build build = new Build(a_status);
				build.SetOnlineID(int.Parse((string)info["id"]));
				build.SetName((string)info["name"]);
				// The version is parsed with invariant culture, so "1.5" reads the same under any
				// locale.
				build.SetOnlineInfo((string)info["user_id"], (string)info["file_dir"], int.Parse((string)info["votes"]), float.Parse((string)info["version"], CultureInfo.InvariantCulture));

				if (a_status == Build.BuildStatus.ONLINE)
				{
					AddListItemBuild(m_buildOnlineGrid, "Online layout " + build.GetOnlineID(), build, m_listItemBuildsOnline);
				}
				else
				{
					AddListItemBuild(m_buildOnlineGrid, "Downloaded layout " + build.GetOnlineID(), build, m_listItemBuildsOnlineLocal);
				}
			}
		}

		ShowOnlineSearchingProgress(false);
	}

	public void ShowUploadProgress(bool a_show)
	{
		if (m_uploadProgress)
		{
			m_uploadProgress.SetActive(a_show);
		}
	}

	public void ShowOnlineSearchingProgress(bool a_show)
	{
		if (m_onlineSearchingProgress)
		{
			m_onlineSearchingProgress.SetActive(a_show);
		}
	}

	/// <summary>
	/// Shows the current layout's screenshot; an online one is fetched from the server when it is
	/// not here yet.
	/// </summary>
	public void LoadScreenshot(bool a_online)
	{
		StartCoroutine(ProcessLoadScreenshot(a_online));
	}

	IEnumerator ProcessLoadScreenshot(bool a_online)
	{
		// An online layout's screenshot is named by its online id, so once that file exists it is
		// not fetched again.
		string location = ScreenshotUtils.Instance.GetScreenshotLocation(ConstantObj.Instance.GetCurrentBuild(), a_online);

		if (a_online && !File.Exists(location))
		{
			WWW www = new WWW(ConstantObj.Instance.m_appLayouts + ConstantObj.Instance.GetLayoutOnlineFolder() + "/" + ConstantObj.Instance.GetLayoutScreenshotOnlineFilename());
			yield return www;

			// A failed fetch writes nothing, so nothing is shown and the next call tries again.
			if (www.error == null)
			{
				File.WriteAllBytes(location, www.bytes);
			}
		}

		if (File.Exists(location) && m_screenshotDisplay)
		{
			// The 2 by 2 size is only a start; LoadImage resizes the texture to the image.
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(File.ReadAllBytes(location));
			m_screenshotDisplay.mainTexture = texture;
		}
	}

	/// <summary>
	/// Fetches the current online layout's file into the layouts folder and caches its info, so the
	/// online list shows the downloaded copy.
	/// </summary>
	public void DownloadLayoutFromServer(string a_folder, string a_filename)
	{
		StartCoroutine(ProcessDownloadLayoutFromServer(a_folder, a_filename));
	}

	IEnumerator ProcessDownloadLayoutFromServer(string a_folder, string a_filename)
	{
		WWW www = new WWW(ConstantObj.Instance.m_appLayouts + a_folder + "/" + a_filename);
		yield return www;

		// On failure nothing is written or cached and the lists stay as they were.
		if (www.error != null)
		{
			if (Notification.Instance)
			{
				Notification.Instance.Show("Download failed: " + www.error, Notification.NotificationStatus.ERROR);
			}
			yield break;
		}

		// The file is written before its info is cached, and the refresh below reads that cache to
		// add the downloaded entry.
		File.WriteAllBytes(ConstantObj.Instance.GetBuildFolder() + a_filename, www.bytes);
		ConstantObj.Instance.CacheOnlineLayoutInfoLocally();

		if (Notification.Instance)
		{
			Notification.Instance.Show("Download successful", Notification.NotificationStatus.SUCCESS);
		}

		RefreshBuildOnlineScrollList();
	}

	private GameObject AddListItem(GameObject a_grid, string a_name)
	{
		GameObject item = ConstantObj.Instance.AddChild(a_grid, new GameObject(a_name));
		// ListItemPlayer and ListItemBuild Setup take this UILabel when their m_label is unset.
		item.AddComponent<UILabel>();
		return item;
	}

	private void AddListItemBuild(GameObject a_grid, string a_name, Build a_build, List<ListItemBuild> a_items)
	{
		ListItemBuild item = AddListItem(a_grid, a_name).AddComponent<ListItemBuild>();
		item.Setup(a_build);
		a_items.Add(item);
	}

	private void ClearListItems<T>(List<T> a_items) where T : MonoBehaviour
	{
		foreach (T item in a_items)
		{
			// Unity's null check skips entries already destroyed elsewhere, such as through their
			// Kill.
			if (item)
			{
				Destroy(item.gameObject);
			}
		}
		a_items.Clear();
	}
}
