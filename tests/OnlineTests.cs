/*
 * Tests the game's online work (account set-up, upload, search, vote, online delete and download)
 * against the one layout server that GameTest starts on a loopback port. Because that server
 * outlives each test, every test puts a fresh token in its layout names and searches by it, so
 * layouts left by other tests do not show up. Requests finish in the background, so each wait goes
 * through RunUntil, which keeps running frames until a condition holds and fails after 15 seconds.
 * Pointing m_appScripts or the server root at port 1 on loopback is how the tests provoke failed
 * requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// The online jobs, against the layout server stand-in.
/// </summary>
public class OnlineTests : GameTest
{
	/// <summary>
	/// Fetches uploaded files from the server directly, outside the game, so they can be compared
	/// byte for byte with the local ones.
	/// </summary>
	private static readonly HttpClient s_http = new HttpClient();

	private readonly string m_token = Guid.NewGuid().ToString("N");

	private void SignIn()
	{
		Start();
		// Start's two frames do not finish the account request, so sign-in waits until the account
		// is loaded.
		RunUntil(() => Game.IsAccountLoaded());
	}

	private static void Confirm(PanelMainMenuCheck.Status a_status, Build a_build)
	{
		// Shows the confirmation panel for a_build, gives it one frame to appear, then clicks its
		// yes button as a player would.
		PanelMainMenuCheck.Instance.Show(a_status, null, a_build);
		Frames(1);
		Input("click CheckYes");
	}

	/// <summary>
	/// Saves a new layout in the game scene and uploads it from the menu.
	/// </summary>
	private static Build Upload(string a_name)
	{
		Build build = SaveNewLayout(a_name);
		// Uploading is confirmed from the menu, so the game scene is left first; an online ID
		// above 0 marks that the server has answered.
		Input("key Escape");
		Frames(2);
		Confirm(PanelMainMenuCheck.Status.UPLOAD, build);
		RunUntil(() => build.GetOnlineID() > 0);
		return build;
	}

	private static string[] OnlineList()
	{
		// The grid children's names in order, which is the order the search results were laid out
		// in.
		return MainMenu.Instance.m_buildOnlineGrid.transform.m_children.Select(a_child => a_child.name).ToArray();
	}

	private static void Search(MainMenu.OnlineLayoutListing a_listing, string a_text)
	{
		Game.SearchLayoutOnline(a_text, a_listing);
		// The search is over when its progress indicator hides; one more frame runs before the
		// grid is read.
		RunUntil(() => !MainMenu.Instance.m_onlineSearchingProgress.activeSelf);
		Frames(1);
	}

	private static Build OnlineBuild(int a_onlineID, float a_version)
	{
		Build build = new Build(Build.BuildStatus.ONLINE);
		build.SetOnlineID(a_onlineID);
		build.SetName("Park");
		// The folder layouts/<id>/ is where the upload test finds uploaded files on the server;
		// a_version is what the refused-download check raises to 2.
		build.SetOnlineInfo("1", "layouts/" + a_onlineID + "/", 0, a_version);
		Game.SetCurrentBuild(build);
		return build;
	}

	[Fact]
	public void AFirstStartCreatesTheAccountAndASecondStartLoadsIt()
	{
		SignIn();
		Assert.Contains("Account Created, Results = ", m_log.ToString());
		// The online index from the first start must come back unchanged when the second start
		// loads the existing account instead of creating one.
		int index = Game.GetUserOnlineIndex();

		SignIn();
		Assert.Contains("Account Load, Results = {\"account\"", m_log.ToString());
		Assert.Equal(index, Game.GetUserOnlineIndex());
	}

	[Fact]
	public void AFailedAccountCheckStillLetsTheAccountLoad()
	{
		// Scenes.Start is called without Start's two frames so the scripts URL can be broken
		// before the account check goes out; once its error is logged the URL is restored and the
		// account must still load.
		Scenes.Start(m_dataPath, Server.m_root);
		string scripts = Game.m_appScripts;
		Game.m_appScripts = "http://127.0.0.1:1/scripts/";
		RunUntil(() => m_log.ToString().Contains("www.error"));
		Game.m_appScripts = scripts;

		RunUntil(() => Game.IsAccountLoaded());
	}

	[Fact]
	public void UploadingSendsTheLayoutAndItsScreenshotAndASecondUploadUpdatesIt()
	{
		SignIn();
		Build build = Upload("Sunny " + m_token);
		int id = build.GetOnlineID();

		Assert.Equal(id, Game.GetLocalBuildsOnlineID(Game.GetCurrentPlayer(), build));
		// Both the layout file and its screenshot must reach the server unchanged, as
		// layouts/<id>/<id>.twb and layouts/<id>/<id>.png.
		Assert.Equal(File.ReadAllBytes(m_dataPath + "/layouts/" + Game.BuildNameString(build) + ".twb"), s_http.GetByteArrayAsync(Server.m_root + "layouts/" + id + "/" + id + ".twb").Result);
		Assert.Equal(File.ReadAllBytes(ScreenshotUtils.Instance.GetScreenshotLocation(build, false)), s_http.GetByteArrayAsync(Server.m_root + "layouts/" + id + "/" + id + ".png").Result);
		Assert.Contains("New upload successful", Notification.Instance.m_label.text);

		// Confirming an upload again for a build that already has an online ID updates that
		// layout: the log names the same ID and the build keeps it.
		Confirm(PanelMainMenuCheck.Status.UPLOAD, build);
		RunUntil(() => m_log.ToString().Contains("Layout Updated, Results = " + id));
		Assert.Equal(id, build.GetOnlineID());
	}

	[Fact]
	public void ALayoutWithNoScreenshotStillUploads()
	{
		SignIn();
		Build build = SaveNewLayout("Bare " + m_token);
		// With the screenshot deleted, the upload must still finish, hide its progress indicator
		// and report success.
		File.Delete(ScreenshotUtils.Instance.GetScreenshotLocation(build, false));
		Input("key Escape");
		Frames(2);

		Confirm(PanelMainMenuCheck.Status.UPLOAD, build);
		RunUntil(() => build.GetOnlineID() > 0);
		Assert.False(MainMenu.Instance.m_uploadProgress.activeSelf);
		Assert.Contains("New upload successful", Notification.Instance.m_label.text);
	}

	[Fact]
	public void AFailedUploadStopsThereAndSaysSo()
	{
		SignIn();
		Build build = SaveNewLayout("Lost " + m_token);
		Input("key Escape");
		Frames(2);
		// The scripts URL is broken only after sign-in, and the log length is noted so only what
		// is logged from here on is searched.
		Game.m_appScripts = "http://127.0.0.1:1/scripts/";
		int logged = m_log.ToString().Length;

		Confirm(PanelMainMenuCheck.Status.UPLOAD, build);
		RunUntil(() => !MainMenu.Instance.m_uploadProgress.activeSelf);
		Assert.Contains("Upload failed", Notification.Instance.m_label.text);
		// No request to layout_func.php in the later log shows the upload went no further than the
		// failed step.
		Assert.DoesNotContain("layout_func.php", m_log.ToString().Substring(logged));

		// Waiting for the first notice to go away lets the one from the direct UploadLayout call
		// be told apart from it.
		RunUntil(() => GameObject.Find("Notification") == null);
		Game.UploadLayout(Game.BuildNameString(build) + ".twb");
		RunUntil(() => GameObject.Find("Notification") != null);
		Assert.Contains("Upload failed", Notification.Instance.m_label.text);
	}

	[Fact]
	public void SearchingListsTheNewestOrTheMostVotedFirst()
	{
		SignIn();
		Build older = Upload("Old " + m_token);
		Build newer = Upload("New " + m_token);
		// Only the older layout gets a vote, so newest order puts the newer first, while best
		// order puts the older, with its 1 vote, first.
		Game.SetCurrentBuild(older);
		Game.VoteOnLayoutOnline(older.GetOnlineID());
		RunUntil(() => Game.HasVotedOnLayout(older.GetOnlineID()));
		MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.ONLINE_LAYOUTS);

		Search(MainMenu.OnlineLayoutListing.NEWEST, m_token);
		Assert.Equal(new[] { "Online layout " + newer.GetOnlineID(), "Online layout " + older.GetOnlineID() }, OnlineList());

		Search(MainMenu.OnlineLayoutListing.BEST, m_token);
		Assert.Equal(new[] { "Online layout " + older.GetOnlineID(), "Online layout " + newer.GetOnlineID() }, OnlineList());
		// The label shows the name with its space turned into an underscore, followed by the vote
		// count.
		Assert.Equal("Old_" + m_token + " (1 votes)", Label("Online layout " + older.GetOnlineID()));
	}

	[Fact]
	public void VotingRaisesTheServersVotes()
	{
		SignIn();
		Build build = Upload("Voted " + m_token);
		Assert.False(Game.HasVotedOnLayout(build.GetOnlineID()));

		Game.VoteOnLayoutOnline(build.GetOnlineID());
		RunUntil(() => Game.HasVotedOnLayout(build.GetOnlineID()));

		// The log records the server's answer of 1 for this first vote.
		Assert.Contains("Layout Voted On, Results = 1", m_log.ToString());
	}

	[Fact]
	public void DeletingOnlineRemovesTheLayoutFromTheServer()
	{
		SignIn();
		Build build = Upload("Gone " + m_token);

		Game.DeleteLayoutOnline(build);
		RunUntil(() => m_log.ToString().Contains("Layout Deleted, Results = OK"));

		MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.ONLINE_LAYOUTS);
		// After the server answers OK, a search by this test's token must find nothing.
		Search(MainMenu.OnlineLayoutListing.NEWEST, m_token);
		Assert.Empty(OnlineList());
	}

	[Fact]
	public void DownloadingKeepsTheLayoutItsScreenshotAndItsInfoAndANewerVersionIsRefused()
	{
		SignIn();
		int id = Upload("Shared " + m_token).GetOnlineID();
		MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.ONLINE_LAYOUTS);
		Frames(1);

		Confirm(PanelMainMenuCheck.Status.DOWNLOAD, OnlineBuild(id, 1f));
		// A download counts as done once its success notice shows and the screenshot texture is
		// set; one more frame runs before files and list are checked.
		RunUntil(() => Notification.Instance.m_label.text.Contains("Download successful") && MainMenu.Instance.m_screenshotDisplay.mainTexture != null);
		Frames(1);

		Assert.True(File.Exists(m_dataPath + "/layouts/" + id + ".twb"));
		Assert.True(File.Exists(m_dataPath + "/screenshots/" + id + ".png"));
		Assert.Contains("\"id\": \"" + id + "\"", File.ReadAllText(m_dataPath + "/layouts/" + id + ".llc"));
		Assert.Contains("Downloaded layout " + id, OnlineList());
		// The width of 1024 is read back from the downloaded screenshot's PNG header, so it checks
		// that the image reached the display.
		Assert.Equal(1024, ((Texture2D)MainMenu.Instance.m_screenshotDisplay.mainTexture).width);

		// Version 2 is refused with a red notice that is already set before any frame runs; adding
		// 1000 keeps its ID apart from the uploaded one.
		Confirm(PanelMainMenuCheck.Status.DOWNLOAD, OnlineBuild(id + 1000, 2f));
		Assert.Equal("[FF0000]You need to update this app to download the layout[-]", Notification.Instance.m_label.text);
	}

	[Fact]
	public void WithNoConnectionUploadAndDownloadAskForOne()
	{
		// With the server root on an unreachable port the game logs its internet problem, after
		// which both upload and download panels must show the connection message and only a No
		// button.
		Start("http://127.0.0.1:1/");
		RunUntil(() => m_log.ToString().Contains("Internet Issues"));

		foreach (PanelMainMenuCheck.Status status in new[] { PanelMainMenuCheck.Status.UPLOAD, PanelMainMenuCheck.Status.DOWNLOAD })
		{
			PanelMainMenuCheck.Instance.Show(status, null, OnlineBuild(1, 1f));
			Frames(1);
			Assert.Equal("An internet connection is needed to perform this action.", Label("CheckLabel"));
			Assert.Null(GameObject.Find("CheckYes"));
			Assert.NotNull(GameObject.Find("CheckNo"));
		}
	}
}
