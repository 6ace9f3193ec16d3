/*
 * Tests ConstantObj's start-up, players, layouts, saving and loading, scene changes and currency
 * by driving the game through GameTest's helpers. Start boots the game on this test's own data
 * folder and runs two frames, Input feeds one line and runs one frame, and Frames advances the
 * engine in 0.1-second steps. Calling Start twice in one test restarts on the same folder, which
 * is how the tests check what is kept across starts. Scene checks rest on frame counts, so the
 * number of frames between an action and its assertion is part of what each test states.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// ConstantObj's jobs: start-up, players, layouts, saving and loading, scenes, currency.
/// </summary>
public class ConstantObjTests : GameTest
{
	[Fact]
	public void StartUpMakesTheFoldersTheKeysAndThePlayer()
	{
		Start();

		Assert.True(Directory.Exists(m_dataPath + "/layouts"));
		Assert.True(Directory.Exists(m_dataPath + "/screenshots"));
		Assert.Equal(5, EncryptedPlayerPrefs.keys.Length);
		Assert.Equal("Player " + Game.GetUserID(), Game.GetCurrentPlayer().GetName());
		Assert.Equal(ConstantObj.MenuSceneName, Application.loadedLevelName);
	}

	[Fact]
	public void APlayerIsKeptAcrossStartsAndDeletingHidesItAndItsLayouts()
	{
		Start();
		Player player = Game.GetCurrentPlayer();
		SaveNewLayout("Park");
		string file = m_dataPath + "/layouts/" + Game.GetCurrentBuildFilename();
		Assert.True(File.Exists(file));

		// A second Start on the same folder acts as a relaunch: the player must come back with the
		// same name and still be the only player index.
		Start();
		Assert.Equal(player.GetName(), Game.GetCurrentPlayer().GetName());
		Assert.Equal(1, Game.GetPlayerIndexCount());

		// Deleting hides the player and its first layout (player 0, build 0) in the records, but
		// the layout's file on disk is removed outright.
		Game.DeletePlayer(Game.GetCurrentPlayer());
		Assert.True(Game.IsPlayerHidden(0));
		Assert.True(Game.IsBuildHidden(0, 0));
		Assert.False(File.Exists(file));
	}

	[Fact]
	public void LayoutRecordsKeepNamesCountsHiddenAndOnlineIDs()
	{
		Start();
		Player player = Game.GetCurrentPlayer();
		Build first = NewLayout("Park");
		Build second = NewLayout("Yard");

		Assert.Equal(2, Game.GetBuildIndexCountOnCurrentPlayer());
		// NewLayout gave Park ID 0 and Yard ID 1 from GetNextBuildID, so a fresh Build with ID 1
		// reads back Yard's record.
		Build loaded = new Build();
		loaded.SetID(1);
		Game.LoadBuildAttributes(player, loaded);
		Assert.Equal("Yard", loaded.GetName());

		Game.SetLocalBuildsOnlineID(player, second, 7);
		Assert.Equal(7, second.GetOnlineID());
		// The online ID is looked up by build ID, so the reloaded copy with ID 1 sees 7, while the
		// first layout, never given one, reads 0.
		Assert.Equal(7, Game.GetLocalBuildsOnlineID(player, loaded));
		Assert.Equal(0, Game.GetLocalBuildsOnlineID(player, first));

		Game.DeleteBuild(first);
		Assert.True(Game.IsBuildHidden(0, 0));
		Assert.False(Game.IsBuildHidden(0, 1));
		// Deleting the first layout only hides its slot, so the next ID stays 2 and does not drop
		// back to 1.
		Assert.Equal(2, Game.GetNextBuildID(player));
	}

	[Fact]
	public void ASavedLayoutLoadsBackItsLevelAndObjects()
	{
		Start();
		NewLayout("Park");
		Game.LoadCurrentBuild(true);
		// Three frames carry LoadCurrentBuild through the loading scene into the game scene before
		// the table is made, so the save that follows includes it.
		Frames(3);
		GameObject table = new GameObject("Table");
		table.transform.position = new Vector3(1f, 2f, 3f);
		Game.SaveCurrentBuild(true);

		Assert.True(Game.CheckCurrentBuildSaveExists(false));
		Assert.True(Game.CheckCurrentBuildScreenshotExists());
		// The first four bytes must match the start of the PNG signature, showing the screenshot
		// was written as a PNG.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(ScreenshotUtils.Instance.GetScreenshotLocation(0))[..4]);

		Input("key Escape");
		Frames(3);
		Assert.Equal(ConstantObj.MenuSceneName, Application.loadedLevelName);
		Game.LoadBuildFromFile(Game.GetCurrentBuildFilename());
		Frames(1);

		// Loading by file name reaches the game scene within one frame, and a z of 3 shows the
		// table was rebuilt from the saved file.
		Assert.Equal(ConstantObj.GameSceneName, Application.loadedLevelName);
		Assert.Equal(3f, GameObject.Find("Table").transform.position.z);
	}

	[Fact]
	public void OpeningANewLayoutGoesThroughLoadingToTheGameAndAStoredOneLoadsFromFile()
	{
		Start();
		NewLayout("Park");
		Game.LoadCurrentBuild(true);
		Frames(1);
		Assert.Equal(ConstantObj.LoadingSceneName, Application.loadedLevelName);
		Frames(1);
		Assert.Equal(ConstantObj.GameSceneName, Application.loadedLevelName);
		Assert.True(Game.GetAutoSaveOnStart());
		Assert.True(Game.IsLayoutNew());

		Game.SaveCurrentBuild(true);
		// Auto-save on start is switched off first, so the checks after LoadCurrentBuild show that
		// reloading a layout with a save turns it back on and picks loading from file.
		Game.SetAutoSaveOnStart(false);
		Game.LoadCurrentBuild();
		Assert.True(Game.LoadFromFile());
		Assert.False(Game.LoadFromFileIsOnlineBuild());
		Assert.True(Game.GetAutoSaveOnStart());
		Frames(1);
		Assert.Equal(ConstantObj.LoadingSceneName, Application.loadedLevelName);
		Frames(1);
		Assert.Equal(ConstantObj.GameSceneName, Application.loadedLevelName);
	}

	[Fact]
	public void DeletingLocalAndOnlineLocalLayoutsRemovesTheirFiles()
	{
		Start();
		Build local = SaveNewLayout("Park");
		string localFile = m_dataPath + "/layouts/" + Game.GetCurrentBuildFilename();
		string localShot = ScreenshotUtils.Instance.GetScreenshotLocation(local, false);
		// Escape and two frames return to the menu before the current build is switched to the
		// online one.
		Input("key Escape");
		Frames(2);
		Build online = new Build(Build.BuildStatus.ONLINE_LOCAL);
		online.SetOnlineID(9);
		Game.SetCurrentBuild(online);
		// A layout file named for online ID 9, plus its cached info, give the online-local delete
		// both 9.twb and 9.llc to remove.
		File.WriteAllText(m_dataPath + "/layouts/9.twb", "x");
		Game.CacheOnlineLayoutInfoLocally();

		Game.DeleteBuild(local);
		Game.DeleteBuild(online);

		Assert.False(File.Exists(localFile));
		Assert.False(File.Exists(localShot));
		Assert.False(File.Exists(m_dataPath + "/layouts/9.twb"));
		Assert.False(File.Exists(m_dataPath + "/layouts/9.llc"));
		Assert.Contains("Layout deleted successful", Notification.Instance.m_label.text);
	}

	[Fact]
	public void RestartCurrentBuildRemovesTheSave()
	{
		Start();
		SaveNewLayout("Park");
		Assert.True(Game.CheckCurrentBuildSaveExists(false));

		Game.RestartCurrentBuild();

		Assert.False(Game.CheckCurrentBuildSaveExists(false));
	}

	[Fact]
	public void APlayersFirstNewLayoutIsBrandNew()
	{
		Start();
		NewLayout("Park");
		Game.LoadCurrentBuild(true);
		// Only the player's first layout counts as brand new; once a second layout record is
		// saved, the flag reads false.
		Assert.True(Game.IsPlayerBrandNew());

		NewLayout("Yard");
		Assert.False(Game.IsPlayerBrandNew());
	}

	[Fact]
	public void CurrencyNeverGoesBelowZeroAndPurchasesArriveAfterTheirDelay()
	{
		Start();
		Game.SetCurrency(10);
		Assert.True(Game.CanPurchase(10));
		// A purchase of 15 against a balance of 10 clamps at 0 rather than going to -5.
		Game.MakePurchase(15);
		Assert.Equal(0, Game.GetCurrency());
		Assert.False(Game.CanPurchase(1));

		// Bought currency is not added at once; it is still 0 right after the purchase and reaches
		// 5 by the third 0.1-second frame.
		Game.PurchaseCurrency(5);
		Assert.Equal(0, Game.GetCurrency());
		Frames(3);
		Assert.Equal(5, Game.GetCurrency());
	}

	[Fact]
	public void TheTutorialFlagIsKept()
	{
		Start();
		Assert.False(Game.IsTutorialComplete());
		Game.SetTutorialComplete(true);

		Start();
		Assert.True(Game.IsTutorialComplete());
	}

	[Fact]
	public void EscapeLeavesTheGameForTheMenuQuitsFromTheMenuAndGoesBackToTheMenuElsewhere()
	{
		Start();
		NewLayout("Park");
		Game.LoadCurrentBuild(true);
		Frames(3);
		Input("key Escape");
		Frames(2);
		Assert.Equal(ConstantObj.MenuSceneName, Application.loadedLevelName);
		// Escape from the game goes to the menu with no quit request, Escape from another scene
		// such as Credits also goes to the menu, and only Escape at the menu asks to quit.
		Assert.False(Engine.QuitRequested);

		Application.LoadLevel("Credits");
		Frames(1);
		Input("key Escape");
		Frames(2);
		Assert.Equal(ConstantObj.MenuSceneName, Application.loadedLevelName);

		Input("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void TheStartLogsAndSkipsAMistypedLineAndQuitsOnEscape()
	{
		// Main reads its input lines from standard input, so the unknown key and the slider value
		// that is not a number are logged and skipped, and the final Escape at the menu lets Main
		// return 0.
		Console.SetIn(new StringReader("key Foo\nslide MusicSlider abc\nkey Escape\n"));
		Assert.Equal(0, Program.Main(new[] { m_dataPath, Server.m_root }));
		Assert.Contains("No key Foo", m_log.ToString());
		Assert.Contains("No number abc", m_log.ToString());
	}

	[Fact]
	public void AnOutOfDateBetaBuildTellsThePlayerAndQuits()
	{
		Start();
		Game.m_isBetaBuild = true;
		Game.SetDisableBetaBuilds(true);

		Assert.Contains("This beta build is out of date", Notification.Instance.m_label.text);
		// The quit waits about five seconds: 49 frames of 0.1 s (4.9 s) bring no quit request, and
		// two more (5.1 s) do.
		Frames(49);
		Assert.False(Engine.QuitRequested);
		Frames(2);
		Assert.True(Engine.QuitRequested);
	}
}
