/*
 * Tests the menu panels by feeding text lines through Input, such as "click CheckYes", "press
 * MusicSliderThumb down" and "slide MusicSlider 0.25", the way the start passes on button and
 * slider events. A panel counts as shown when GameObject.Find finds it by name and as hidden when
 * that gives null. Store ownership is faked with AppStore.SetOwned, which each test resets in a
 * finally block so later tests start with no owned packs.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The panels, through their buttons and sliders as the start delivers NGUI's input.
/// </summary>
public class PanelTests : GameTest
{
	[Fact]
	public void ConfirmingALayoutDeleteRemovesItsEntryAndNoOnlyHides()
	{
		Start();
		Build build = SaveNewLayout("Park");
		Input("key Escape");
		Frames(2);
		MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.LAYOUTS);
		Frames(1);
		// Layout 0 is the list entry for the one saved layout once the layouts menu has had a
		// frame to fill in.
		ListItemBuild item = GameObject.Find("Layout 0").GetComponent<ListItemBuild>();

		PanelMainMenuCheck.Instance.Show(PanelMainMenuCheck.Status.DELETE_BUILD, null, build, null, item);
		Frames(1);
		Assert.Equal("Delete layout: Park?", Label("CheckLabel"));
		// No closes the panel and leaves the entry; Yes below removes the entry and hides the
		// layout record at player 0, build 0.
		Input("click CheckNo");
		Assert.Null(GameObject.Find("PanelMainMenuCheck"));
		Assert.NotNull(GameObject.Find("Layout 0"));

		PanelMainMenuCheck.Instance.Show(PanelMainMenuCheck.Status.DELETE_BUILD, null, build, null, item);
		Frames(1);
		Input("click CheckYes");
		Assert.Null(GameObject.Find("Layout 0"));
		Assert.True(Game.IsBuildHidden(0, 0));
		Assert.Null(GameObject.Find("PanelMainMenuCheck"));
	}

	[Fact]
	public void ConfirmingAPlayerDeleteHidesThePlayerAndRemovesItsEntry()
	{
		Start();
		MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.PLAYERS);
		Frames(1);
		ListItemPlayer item = GameObject.Find("Player 0").GetComponent<ListItemPlayer>();

		PanelMainMenuCheck.Instance.Show(PanelMainMenuCheck.Status.DELETE_PLAYER, Game.GetCurrentPlayer(), null, item);
		Frames(1);
		// The player delete asks a plain question rather than naming the player.
		Assert.Equal("Are you sure?", Label("CheckLabel"));
		Input("click CheckYes");

		Assert.True(Game.IsPlayerHidden(0));
		Assert.Null(GameObject.Find("Player 0"));
	}

	[Fact]
	public void BuyingAPackAsksTheStoreWhichAnswersUnpaidAndCloseHides()
	{
		Start();
		PanelPurchase panel = PurchaseController.Instance.m_panelPurchasePack2;
		panel.Show();
		// The price set here appears on the pack's label after "only".
		panel.SetPrice("$0.99");
		Frames(1);
		Assert.Equal("only $0.99", Label("Pack2Price"));

		// With nothing owned in the store, buying logs the attempt, reports the pack as not
		// completed, leaves PackPACK_2 at 0 and keeps the panel open.
		Input("click Pack2Buy");
		Assert.Contains("Event Purchase: Attempt to Purchase=PACK_2", m_log.ToString());
		Assert.Contains("PACK_2 was not completed", Notification.Instance.m_label.text);
		Assert.Equal(0, EncryptedPlayerPrefs.GetInt("PackPACK_2"));
		Assert.NotNull(GameObject.Find("PanelPurchasePack2"));

		Input("click Pack2Close");
		Assert.Null(GameObject.Find("PanelPurchasePack2"));
	}

	[Fact]
	public void APaidPackIsUnlockedAndItsPanelHidden()
	{
		Start();
		PurchaseController.Instance.m_panelPurchasePack1.Show();
		Frames(1);
		AppStore.SetOwned("PACK_1", true);
		try
		{
			Input("click Pack1Buy");
		}
		finally
		{
			AppStore.SetOwned("PACK_1", false);
		}

		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("PackPACK_1"));
		Assert.Null(GameObject.Find("PanelPurchasePack1"));
	}

	[Fact]
	public void RestorePurchasesOnTheOptionsPanelUnlocksWhatTheStoreOwns()
	{
		Start();
		// The first restore runs with nothing owned, so PACK_3 stays locked; the second, with
		// PACK_3 owned, unlocks it.
		Input("click RestorePurchases");
		Assert.Contains("Event Main Menu: OnClick=RestorePurchases", m_log.ToString());
		Assert.Equal(0, EncryptedPlayerPrefs.GetInt("PackPACK_3"));

		AppStore.SetOwned("PACK_3", true);
		try
		{
			Input("click RestorePurchases");
		}
		finally
		{
			AppStore.SetOwned("PACK_3", false);
		}
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("PackPACK_3"));
	}

	[Fact]
	public void AHeldSliderSetsItsVolumeAndAReleasedOneDoesNot()
	{
		Start();
		// A slide only applies while the thumb is held: 0.25 reaches both the stored volume and
		// the music source, and after release the slide to 0.75 is ignored, leaving sound effects
		// at 1.
		Input("press MusicSliderThumb down");
		Input("slide MusicSlider 0.25");
		Assert.Equal(0.25f, SoundManager.Instance.GetMusicVolume());
		Assert.Equal(0.25f, SoundManager.Instance.m_musicSource.volume);

		Input("press MusicSliderThumb up");
		Input("slide MusicSlider 0.75");
		Assert.Equal(0.25f, SoundManager.Instance.GetMusicVolume());
		Assert.Equal(1f, SoundManager.Instance.GetSoundFXVolume());

		// A restart shows the 0.25 music volume was kept and put back on the slider.
		Start();
		Assert.Equal(0.25f, GameObject.Find("MusicSlider").GetComponent<UISlider>().value);

		// The music thumb field is set to null before the sound-effects slider is pressed and
		// slid, and its slide to 0.5 must still apply.
		GameObject.Find("PanelOptions").GetComponent<PanelOptions>().m_sliderMusicBtn = null;
		Input("press SoundFXSlider down");
		Input("slide SoundFXSlider 0.5");
		Assert.Equal(0.5f, SoundManager.Instance.GetSoundFXVolume());
	}

	[Fact]
	public void TheRatePanelShowsAfterEnoughGamesUntilRated()
	{
		Start();
		// The first three calls to Show leave the panel hidden; the fourth opens it after a frame.
		for (int i = 0; i < 3; i++)
		{
			PanelRateApp.Instance.Show();
		}
		Assert.Null(GameObject.Find("PanelRateApp"));
		PanelRateApp.Instance.Show();
		Frames(1);
		Assert.NotNull(GameObject.Find("PanelRateApp"));

		// Saying no still marks the app as rated, and a further Show leaves the panel closed.
		Input("click RateNo");
		Assert.True(PanelRateApp.Instance.HasBeenRated());
		PanelRateApp.Instance.Show();
		Assert.Null(GameObject.Find("PanelRateApp"));
	}

	[Fact]
	public void RatingOpensTheStorePageOfThePlatformAndUnlocksTheRewardASecondLater()
	{
		Start();
		// With m_gamesPlayedToShow at 0 the first Show opens the panel; the platform is set so the
		// store link opened is an itms-apps address.
		PanelRateApp.Instance.m_gamesPlayedToShow = 0;
		PanelRateApp.Instance.Show();
		Frames(1);
		Application.platform = RuntimePlatform.IPhonePlayer;

		Input("click RateYes");
		Assert.Contains("OpenURL: itms-apps://", m_log.ToString());
		Assert.True(PanelRateApp.Instance.HasBeenRated());
		// The reward is held back: ListItemObject1 is still 0 right after the click and 1 after
		// ten 0.1-second frames, about one second.
		Assert.Equal(0, EncryptedPlayerPrefs.GetInt("ListItemObject1"));
		Frames(10);
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("ListItemObject1"));
		Assert.Contains("Reward table unlocked!", Notification.Instance.m_label.text);
		Assert.Null(GameObject.Find("PanelRateApp"));
	}

	[Fact]
	public void TheSavingPanelShowsAndHides()
	{
		Start();
		// The saving panel starts hidden, where GameObject.Find gives null for it, so it is looked
		// up among all of the engine's objects.
		PanelSaving saving = Engine.s_objects.Find(a_go => a_go.GetComponent<PanelSaving>()).GetComponent<PanelSaving>();
		Assert.Null(GameObject.Find("PanelSaving"));

		saving.Show();
		Assert.Equal("Saving...", Label("SavingLabel"));
		Assert.True(saving.m_panel.enabled);

		// After Hide(true) the object can no longer be found by name and its panel is disabled.
		saving.Hide(true);
		Assert.Null(GameObject.Find("PanelSaving"));
		Assert.False(saving.m_panel.enabled);
	}
}
