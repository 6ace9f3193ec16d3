/*
 * Builds each level's objects when the engine reports the level loaded, and turns text commands
 * into NGUI listener calls and slider values. Add leaves each object inactive and records it in
 * s_building. Build then fills the fields a scene would hold and activates every recorded object
 * in order, so each Awake sees its fields already set. HandleInput finds its target among active
 * objects only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part in the game's scenes: each level's objects with the components and NGUI widgets
/// that their fields name, fields set before Awake as a scene sets them, and NGUI's input.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Layout server root given to Start, written into ConstantObj on each Menu load.
	/// </summary>
	private static string s_serverRoot;
	/// <summary>
	/// Objects made by Add during one Build call, all inactive until Build's loop activates them;
	/// it is empty between levels.
	/// </summary>
	private static readonly List<GameObject> s_building = new List<GameObject>();

	/// <summary>
	/// Starts the engine on a_dataPath and loads the Menu scene, whose game talks to the layout
	/// server at a_serverRoot.
	/// </summary>
	public static void Start(string a_dataPath, string a_serverRoot)
	{
		Engine.Reset(a_dataPath);
		s_serverRoot = a_serverRoot;
		Engine.LevelLoaded += Build;
		Application.LoadLevel(ConstantObj.MenuSceneName);
		Engine.RunFrame(0f);
	}

	/// <summary>
	/// "key Escape", "click NAME", "press NAME down|up" or "slide NAME VALUE", NAME an active
	/// GameObject's name.
	/// </summary>
	public static void HandleInput(string a_line)
	{
		// Splits on single spaces: a doubled space gives an empty word that becomes part of NAME.
		string[] words = a_line.Trim().Split(' ');
		string last = words[words.Length - 1];
		if (words[0] == "key")
		{
			KeyCode key;
			if (Enum.TryParse(last, out key))
			{
				Engine.KeyUp(key);
			}
			else
			{
				Debug.Log("No key " + last);
			}
			return;
		}

		bool hasArgument = words[0] == "slide" || words[0] == "press";
		// NAME is every word after the command, less the last for slide and press: "slide Music
		// Slider 0.5" takes two words from index 1, "Music Slider".
		string name = string.Join(" ", words, 1, words.Length - (hasArgument ? 2 : 1));
		// Find reaches active objects only, so nothing under a hidden, deactivated panel can be
		// targeted.
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Debug.Log("No active object " + name);
		}
		else if (words[0] == "click" && UIEventListener.Get(go).onClick != null)
		{
			// Calls the listener's delegate as a click would; a click on an object with no onClick
			// does nothing and logs nothing.
			UIEventListener.Get(go).onClick(go);
		}
		else if (words[0] == "press" && UIEventListener.Get(go).onPress != null)
		{
			UIEventListener.Get(go).onPress(go, last == "down");
		}
		else if (words[0] == "slide")
		{
			float value;
			// Invariant culture, so "0.5" parses the same under any locale and "0,5" is refused.
			if (float.TryParse(last, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				go.GetComponent<UISlider>().value = value;
			}
			else
			{
				Debug.Log("No number " + last);
			}
		}
	}

	/// <summary>
	/// Engine.LevelLoaded handler; a level name other than the three known ones builds nothing.
	/// </summary>
	private static void Build(string a_level)
	{
		if (a_level == ConstantObj.MenuSceneName)
		{
			BuildMenu();
		}
		else if (a_level == ConstantObj.GameSceneName)
		{
			Add<GameController>("GameController");
			Add<WorldCamera>("WorldCamera").gameObject.AddComponent<Camera>();
			Add<ScreenshotUtils>("ScreenshotUtils");
		}
		else if (a_level == ConstantObj.LoadingSceneName)
		{
			Add<LoadingController>("LoadingController");
		}

		// Activation runs each new component's Awake in the order added, fields set, so
		// PanelBase.Awake sees m_startEnabled and its UIPanel.
		foreach (GameObject go in s_building)
		{
			go.SetActive(true);
		}
		s_building.Clear();
	}

	private static void BuildMenu()
	{
		ConstantObj constants = Add<ConstantObj>("ConstantObj");
		constants.m_appDirRoot = s_serverRoot;
		constants.m_internetCheckURL = s_serverRoot;
		constants.m_debug = true;

		Notification notification = Panel<Notification>("Notification", false);
		notification.m_label = Widget<UILabel>(notification, "NotificationLabel");

		SoundManager sound = Add<SoundManager>("SoundManager");
		sound.m_musicSource = sound.gameObject.AddComponent<AudioSource>();
		sound.m_soundFXSource = sound.gameObject.AddComponent<AudioSource>();

		Add<StatsController>("StatsController");
		Add<PurchaseController>("PurchaseController");
		for (int i = 1; i <= 3; i++)
		{
			PanelPurchase purchase = Panel<PanelPurchase>("PanelPurchasePack" + i, false);
			// i runs 1 to 3 and the pack id 0 to 2: i = 1 gives PACK_1 with widgets Pack1Buy,
			// Pack1Close and Pack1Price.
			purchase.m_packID = (PurchaseController.PackID)(i - 1);
			purchase.m_btnPurchase = Widget<UIButton>(purchase, "Pack" + i + "Buy");
			purchase.m_btnClose = Widget<UIButton>(purchase, "Pack" + i + "Close");
			purchase.m_labelPrice = Widget<UILabel>(purchase, "Pack" + i + "Price");
		}

		MainMenu menu = Add<MainMenu>("MainMenu");
		menu.m_panelMain = Panel<PanelBase>("PanelMain", true);
		menu.m_panelPlayers = Panel<PanelBase>("PanelPlayers", false);
		menu.m_playerGrid = Widget<UIPanel>(menu.m_panelPlayers, "PlayerGrid").gameObject;
		menu.m_panelLayouts = Panel<PanelBase>("PanelLayouts", false);
		menu.m_buildGrid = Widget<UIPanel>(menu.m_panelLayouts, "LayoutGrid").gameObject;
		menu.m_panelOnlineLayouts = Panel<PanelBase>("PanelOnlineLayouts", false);
		menu.m_buildOnlineGrid = Widget<UIPanel>(menu.m_panelOnlineLayouts, "OnlineLayoutGrid").gameObject;
		menu.m_onlineSearchingProgress = Widget<UILabel>(menu.m_panelOnlineLayouts, "SearchingProgress").gameObject;
		menu.m_panelLayoutDisplay = Panel<PanelBase>("PanelLayoutDisplay", false);
		menu.m_screenshotDisplay = Widget<UITexture>(menu.m_panelLayoutDisplay, "ScreenshotDisplay");
		menu.m_uploadProgress = Widget<UILabel>(menu.m_panelLayoutDisplay, "UploadProgress").gameObject;
		menu.m_uploadProgress.SetActive(false);
		menu.m_onlineSearchingProgress.SetActive(false);

		PanelMainMenuCheck check = Panel<PanelMainMenuCheck>("PanelMainMenuCheck", false);
		check.m_btnCheckYes = Widget<UIButton>(check, "CheckYes");
		check.m_btnCheckNo = Widget<UIButton>(check, "CheckNo");
		check.m_label = Widget<UILabel>(check, "CheckLabel");
		check.m_label.text = "Are you sure?";

		PanelOptions options = Panel<PanelOptions>("PanelOptions", true);
		options.m_sliderMusic = Widget<UISlider>(options, "MusicSlider");
		options.m_sliderMusicBtn = Widget<UIButton>(options.m_sliderMusic, "MusicSliderThumb");
		options.m_sliderSoundFX = Widget<UISlider>(options, "SoundFXSlider");
		options.m_sliderSoundFXBtn = Widget<UIButton>(options.m_sliderSoundFX, "SoundFXSliderThumb");
		options.m_restorePurchases = Widget<UIButton>(options, "RestorePurchases");

		PanelRateApp rate = Panel<PanelRateApp>("PanelRateApp", false);
		rate.m_urlAndroid = "market://details?id=com.example.layouts";
		rate.m_urlIOS = "itms-apps://itunes.apple.com/app/id0";
		rate.m_btnCheckYes = Widget<UIButton>(rate, "RateYes");
		rate.m_btnCheckNo = Widget<UIButton>(rate, "RateNo");
		rate.m_label = Widget<UILabel>(rate, "RateLabel");
		rate.m_prefabToUnlock = Widget<ObjectBase>(rate, "RateReward");
		rate.m_prefabToUnlock.m_name = "Reward table";
		rate.m_prefabToUnlock.m_id = 1;

		PanelSaving saving = Panel<PanelSaving>("PanelSaving", false);
		saving.m_label = Widget<UILabel>(saving, "SavingLabel");
		saving.m_label.text = "Saving...";

		// The game scene adds a ScreenshotUtils of its own; each copy sets the static Instance in
		// its Awake.
		Add<ScreenshotUtils>("ScreenshotUtils");
	}

	/// <summary>
	/// A scene object, activated once the whole level is built.
	/// </summary>
	private static T Add<T>(string a_name) where T : Component
	{
		GameObject go = new GameObject(a_name);
		// Deactivated before AddComponent, so the component's Awake waits for Build's activation.
		go.SetActive(false);
		s_building.Add(go);
		return go.AddComponent<T>();
	}

	private static T Panel<T>(string a_name, bool a_startEnabled) where T : PanelBase
	{
		T panel = Add<T>(a_name);
		// PanelBase.Awake takes this UIPanel when m_panel is unset; a false a_startEnabled makes
		// that Awake hide the panel.
		panel.gameObject.AddComponent<UIPanel>();
		panel.m_startEnabled = a_startEnabled;
		return panel;
	}

	private static T Widget<T>(Component a_parent, string a_name) where T : Component
	{
		// Widgets stay active and unrecorded; under an inactive parent their Awake still waits for
		// that parent's activation.
		GameObject go = new GameObject(a_name);
		go.transform.parent = a_parent.transform;
		return go.AddComponent<T>();
	}
}
