/*
 * Acts as a single persistent object that holds app-wide settings and drives scene loading, local
 * save bookkeeping, account setup and all server traffic for layouts. Awake claims the singleton,
 * turns the relative script paths into full URLs, creates the local folders, then runs
 * LoadConstants (which starts the connectivity probe) and InitUser (the account check/create/load
 * chain). Players and builds are tracked as keyed entries in EncryptedPlayerPrefs. Deleting one
 * writes a companion "-hidden" key rather than removing the original entry. Uploading is a chain:
 * layout file upload, then screenshot upload if one exists, then a create-or-update call for the
 * layout record, with each step starting the next. Coroutines coordinate through boolean
 * in-progress fields that both block re-entry and are polled by other coroutines waiting for a
 * result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Security.Cryptography;


/*****
* 
* Global stuff class
* 
******/
public class ConstantObj : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake by the first instance to wake. Later copies destroy themselves, and most
    /// entry points below return early when Instance is not this object.
    /// </summary>
    public static ConstantObj Instance
    {
        get;
        private set;
    }
    
    /// <summary>
    /// These names are compared with Application.loadedLevelName in Update's Escape handling and
    /// used as LoadLevel targets, so they must match the scene names in the build.
    /// </summary>
    public static string GameSceneName = "Sandbox";
    public static string LoadingSceneName = "Loading";
    public static string MenuSceneName = "Menu";
    public static string SplashSceneName = "Splash";

    /**************
    * 
    * Testing 
    * 
    ***************/
    public bool m_useOfficalAccountID = false;
    /// <summary>
    /// When m_useOfficalAccountID is on, GetUserID returns this number as a string instead of the
    /// stored user ID.
    /// </summary>
    public int m_officalAccountID = 1;
    public bool m_debug = false;
    /// <summary>
    /// When ticked, Awake deletes all PlayerPrefs before LoadConstants runs, including the
    /// "updateTimestamp" and "TutorialComplete" keys used here.
    /// </summary>
    public bool m_deletePlayerPrefs = false;
    /// <summary>
    /// Sent as the "version" field in every layout form, formatted with float ToString.
    /// </summary>
    public float m_currentContentVersion = 1.0f; //IMPORTANT-UPDATE-THIS-EACH-TIME-YOU-ADD-A-NEW-PASTEL-OUT-OR-CHANGE-THE-GAME-STUFF!!!!!!

    /**
     * 
     * Attributes
     * 
     * 
     * 
     * */
    
    private bool m_init = true;
    /// <summary>
    /// Filled from SystemInfo.deviceUniqueIdentifier in LoadConstants. It prefixes every player and
    /// build key, so those records are tied to the device.
    /// </summary>
    private string m_uniqueID = string.Empty;
    /// <summary>
    /// Written only by ProcessRefreshInternet and false until the first probe answers. The InitUser
    /// call in Awake runs in the same frame the probe starts, so it always sees false and goes
    /// through InitUserOnInternetFail.
    /// </summary>
    private bool m_isConnectedToInternet = false;
    public Vector2 m_defaultScreenRes = new Vector2(1024, 768);
    /// <summary>
    /// Target scene saved by LoadLevel and loaded by LoadNextScene.
    /// </summary>
    private string m_sceneAfterLoading = string.Empty;
    public float m_globalBackgroundOpacity = 0.725f;
    /// <summary>
    /// Default player for the build-key helpers. SetCurrentPlayer also copies its ID into
    /// LevelSerializer.PlayerName.
    /// </summary>
    public Player m_currentPlayer;
    /// <summary>
    /// The build that saving, loading, the online filename helpers and every layout form act on.
    /// DeleteLayoutOnline replaces it.
    /// </summary>
    public Build m_currentBuild;
    /// <summary>
    /// Set by AccountLoaded. IsAccountLoaded also requires m_accountExists.
    /// </summary>
    private bool m_accountLoaded = false;
    private bool m_accountExists = false;
    /// <summary>
    /// Re-entry guard for InitUser. It is cleared when the offline retry is handed off, when an
    /// existing account moves to loading, and when account creation fails or succeeds.
    /// </summary>
    private bool m_transitioningInitUser = false;
    /// <summary>
    /// Re-entry guard for CheckIfAccountExists, paired with the polled flag below.
    /// </summary>
    private bool m_transitioningCheckingAccountExists = false;
    /// <summary>
    /// Polled by ProcessInitUser until the account check has an answer.
    /// </summary>
    private bool m_checkingIfAccountExits = false;
    /// <summary>
    /// Re-entry guard for LoadAccount, cleared when the load request fails or finishes.
    /// </summary>
    private bool m_transitioningLoadAccount = false;
    /// <summary>
    /// Set synchronously by CheckIfLayoutExists and cleared at the end of the check request;
    /// ProcessUploadLayout polls it.
    /// </summary>
    private bool m_checkingIfLayoutExits = false;
    /// <summary>
    /// Answer of the most recent layout check, read by ProcessUploadLayout to choose between update
    /// and create.
    /// </summary>
    private bool m_layoutExists = false;

    /// <summary>
    /// Set true by LoadCurrentBuild for new builds and for existing local builds; read through
    /// GetAutoSaveOnStart.
    /// </summary>
    private bool m_autoSaveOnStart = false;
    /// <summary>
    /// Set by LoadCurrentBuild; IsPlayerBrandNew requires it to be true.
    /// </summary>
    private bool m_isNew = false;

    /// <summary>
    /// Blocks further PurchaseCurrency calls until the pending credit has been applied.
    /// </summary>
    private bool m_transitioningCurrency = false;
    /// <summary>
    /// Set true when LoadCurrentBuild opens an existing build; read through LoadFromFile after the
    /// scene change.
    /// </summary>
    private bool m_loadFromFile = false;

    /// <summary>
    /// Tells readers of LoadFromFile whether that build is an online one.
    /// </summary>
    private bool m_loadFromFileIsOnlineBuild = false;

    private bool m_disableBetaBuilds = false;
    public bool m_isBetaBuild = false;
    /// <summary>
    /// Makes sure the out-of-date-beta quit coroutine starts only once.
    /// </summary>
    private bool m_processingDisableNotification = false;

    /**
     * 
     * URL Path Settings
     * 
     * */
    public string m_buildFileExt = ".twb";
    /// <summary>
    /// Subfolder of Application.persistentDataPath for layout files; Awake creates it.
    /// </summary>
    public string m_buildFolder = "layouts";
    public string m_screenshotFileExt = ".png";
    public string m_screenshotsFolder = "screenshots";
    /// <summary>
    /// Extension of the JSON info cache written by CacheOnlineLayoutInfoLocally and removed by
    /// DeleteBuild.
    /// </summary>
    public string m_localCacheExt = ".llc";
    /// <summary>
    /// Mixed into every MD5 verifier and upload hash sent to the server.
    /// </summary>
    public string m_secretKey = "SECRET_KEY_PLACEHOLDER";
    /// <summary>
    /// Awake prepends this to m_appScripts, m_tmpDirRoot and m_appLayouts, once, in the surviving
    /// instance.
    /// </summary>
    public string m_appDirRoot = "http://localhost/layoutserver.example/";
    /// <summary>
    /// Fetched by ProcessRefreshInternet; any request error counts as offline.
    /// </summary>
    public string m_internetCheckURL = "http://www.google.com";
    /// <summary>
    /// Relative until Awake runs and a full URL after it. Inspector values must therefore be
    /// relative.
    /// </summary>
    public string m_appScripts = "scripts/";
    public string m_tmpDirRoot = "tmp/";
    public string m_appLayouts = "layouts/";
    /// <summary>
    /// 1073741824 is 2^30 bytes. Upload coroutines reject larger files, but only after reading the
    /// whole file into memory.
    /// </summary>
    private int m_maxFileSize = 1073741824; //1GB
    /// <summary>
    /// Seconds Update adds each time it pushes the stored update timestamp forward.
    /// </summary>
    public int m_refeshOnlineContentDelaySecs = 10;
    /// <summary>
    /// Next due time for the timestamp refresh in Update, seeded from PlayerPrefs in Start.
    /// </summary>
    private DateTime m_internalOnlineContentTimestamp = DateTime.Now;
    /// <summary>
    /// Added as the "vote" field to every layout form, not only vote requests.
    /// </summary>
    public int m_voteToIncBy = 1;
    /// <summary>
    /// Re-entry guard for the connectivity probe; InitUserOnInternetFail also polls it to learn
    /// when the probe is done.
    /// </summary>
    private bool m_refreshingInternet = false;

    /**
     * 
     * Get & Sets
     * 
     * */
    public string GetUniqueID()
    {
        return m_uniqueID;
    }

    public bool IsConnectedToInternet()
    {
        return m_isConnectedToInternet;
    }

    public bool GetAutoSaveOnStart()
    {
        return m_autoSaveOnStart;
    }

    public void SetAutoSaveOnStart(bool a_enable)
    {
        m_autoSaveOnStart = a_enable;
    }

    public bool IsLayoutNew()
    {
        return m_isNew;
    }

    public void SetIsNew(bool a_isNew)
    {
        m_isNew = a_isNew;
    }

    public bool LoadFromFile()
    {
        return m_loadFromFile;
    }

    public void SetLoadFromFile(bool a_enable)
    {
        m_loadFromFile = a_enable;
    }

    public bool LoadFromFileIsOnlineBuild()
    {
        return m_loadFromFileIsOnlineBuild;
    }

    public bool GetDisableBetaBuilds()
    {
        return m_disableBetaBuilds;
    }

    /* 
     * Show "This build is old, please update title.."
     */
    public void SetDisableBetaBuilds(bool a_value)
    {
        m_disableBetaBuilds = a_value;
        // The quit flow starts only when beta builds are being disabled, this is a beta build, and
        // no quit is already pending.
        if (m_disableBetaBuilds && m_isBetaBuild && !m_processingDisableNotification)
        {
            m_processingDisableNotification = true;
            StartCoroutine(ProcessDisableBetaBuilds());
        }
    }

    /// <summary>
    /// Waits one frame at a time until the Notification singleton exists, shows a 5-second error,
    /// waits the same 5 seconds so the message stays visible, then quits.
    /// </summary>
    private IEnumerator ProcessDisableBetaBuilds()
    {
        while (!Notification.Instance)
        {
            yield return null;
        }

        if (Notification.Instance)
        {
            Notification.Instance.Show("This beta build is out of date, please update to the release build... Quiting Application", 
                Notification.NotificationStatus.ERROR, 5.0f);
        }
        yield return new WaitForSeconds(5.0f);
        Application.Quit();
    }

    /**
     * 
     * 
     * Init the constants
     * 
     * 
     */

    void Awake()
    {
        // A copy arriving from a reloaded scene is destroyed at once, so only the first instance
        // keeps settings and state.
        if (Instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
            // The instance survives every scene change, so its fields and running coroutines carry
            // across Splash, Menu, Loading and the game scene.
            DontDestroyOnLoad(gameObject);

			// This prefixing runs only here and only once; running it again would prepend the root
			// a second time.
			m_appScripts = m_appDirRoot + m_appScripts;
			m_tmpDirRoot = m_appDirRoot + m_tmpDirRoot;
			m_appLayouts = m_appDirRoot + m_appLayouts;
			
            // Both folders must exist before any layout save, cache write or screenshot lands in
            // them.
            if (!Directory.Exists(Application.persistentDataPath + "/" + m_buildFolder))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + m_buildFolder);
            }

            if (!Directory.Exists(Application.persistentDataPath + "/" + m_screenshotsFolder))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + m_screenshotsFolder);
            }

            // Runs before LoadConstants so everything read afterwards starts from empty prefs.
            if (m_deletePlayerPrefs)
            {
                PlayerPrefs.DeleteAll();
            }

            // LoadConstants must come first: it sets the unique ID and the EncryptedPlayerPrefs
            // keys that InitUser's forms rely on through GetFacebookID, and it starts the
            // connectivity probe that InitUser waits on.
            LoadConstants();
            InitUser();
        }
    }

    void Start()
    {
        // Duplicates are destroyed in Awake, but this guard keeps any remaining copy from touching
        // the shared timestamp.
        if (Instance != this)
        {
            return;
        }

        // On first run, seeds the key so the parse below has a value.
        if (!PlayerPrefs.HasKey("updateTimestamp"))
        {
            PlayerPrefs.SetString("updateTimestamp", DateTime.Now.ToString());
        }
        // The stored text comes from DateTime.ToString in the current culture and is read back
        // with DateTime.Parse in the same culture.
        m_internalOnlineContentTimestamp = DateTime.Parse(PlayerPrefs.GetString("updateTimestamp", DateTime.Now.ToString()));
    }

    // Update is called once per frame
    void Update()
    {
        if (Instance != this)
        {
            return;
        }

        // Once the due time has passed, moves it ahead by the delay and saves it. For example, at
        // 12:00:00 with the default 10 seconds it becomes 12:00:10.
        if (m_internalOnlineContentTimestamp < DateTime.Now)
        {
            m_internalOnlineContentTimestamp = DateTime.Now.AddSeconds(m_refeshOnlineContentDelaySecs);
            PlayerPrefs.SetString("updateTimestamp", m_internalOnlineContentTimestamp.ToString());
        }

        // In the game scene with a controller, Escape hands quitting to the controller. In Menu or
        // Splash it quits the app. Anywhere else, including the game scene without a controller,
        // it returns to Menu through the Loading scene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (Application.loadedLevelName == GameSceneName && GameController.Instance)
            {
                GameController.Instance.Quit();
            }
            else if (Application.loadedLevelName == MenuSceneName || Application.loadedLevelName == SplashSceneName)
            {
                Application.Quit();
            }
            else
            {
                LoadLevel(MenuSceneName);
            }
        }
    }


    /// <summary>
    /// Deletes every screenshot whose file name starts with a digit, which is the form of names
    /// built from an online ID, such as "42.png" from GetLayoutScreenshotOnlineFilename.
    /// </summary>
    public void PurgeLayoutOnlineScreenshots()
    {
        string screenshot_dir = Application.persistentDataPath + "/" + m_screenshotsFolder;
        if (Directory.Exists(screenshot_dir))
        {
            DirectoryInfo directory = new DirectoryInfo(screenshot_dir);
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo fileStuff in files)
            {
                int id = 0;
                if (Int32.TryParse(fileStuff.Name.Substring(0, 1), out id))
                {
                    fileStuff.Delete();
                }
            }
        }
    }

    /// <summary>
    /// Runs its body only once, because m_init is cleared on the first pass. It fills the static
    /// key array that EncryptedPlayerPrefs is given, so it must run before any encrypted read or
    /// write.
    /// </summary>
    public void LoadConstants()
    {
        if (Instance != this)
        {
            return;
        }

        if (m_init == false)
        {
            return;
        }
        m_init = false;

        m_uniqueID = SystemInfo.deviceUniqueIdentifier;

        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_0";
        EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_1";
        EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_2";
        EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_3";
        EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_4";

        RefreshCheckInternetConnection();
    }

    /// <summary>
    /// Starts a probe only if none is running. The result arrives in a later frame, so callers must
    /// wait on m_refreshingInternet rather than read the result right away.
    /// </summary>
    public void RefreshCheckInternetConnection()
    {
        if (Instance != this)
        {
            return;
        }

        if (!m_refreshingInternet)
        {
            m_refreshingInternet = true;
            StartCoroutine(ProcessRefreshInternet());
        }
    }

    private IEnumerator ProcessRefreshInternet()
    {
        // Any response without an error counts as connected; the body is only printed in debug
        // mode.
        WWW www = new WWW(m_internetCheckURL);

        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("Internet Issues: " + www.error);
            }
            m_isConnectedToInternet = false;
        }
        else
        {
            if (m_debug)
            {
                print("Connected to Internet: " + www.text);
            }
            m_isConnectedToInternet = true;
        }
        // Cleared last, so anything polling this flag sees m_isConnectedToInternet already
        // updated.
        m_refreshingInternet = false;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the input and writes each byte as two lower-case hex digits. An
    /// MD5 digest therefore becomes a 32-character string, with byte 0x0A written as "0a".
    /// </summary>
    public string GetMd5Hash(MD5 md5Hash, string input)
    {
        byte[] data = md5Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));

        }
        return sBuilder.ToString();
    }

    /// <summary>
    /// Records the target, then loads it directly or loads the Loading scene first; LoadNextScene
    /// later loads the recorded target. When LoadCurrentBuild passes LoadingSceneName with a direct
    /// load, the recorded target is the Loading scene itself.
    /// </summary>
    public void LoadLevel(string a_sceneName, bool a_goDirectToScene = false)
    {
        if (Instance != this)
        {
            return;
        }

        m_sceneAfterLoading = a_sceneName;

        Handheld.ClearShaderCache();

        if (a_goDirectToScene)
        {
            Application.LoadLevel(a_sceneName);
        }
        else
        {
            Application.LoadLevel(LoadingSceneName);
        }
    }

    public void LoadNextScene()
    {
        Handheld.ClearShaderCache();
        Application.LoadLevel(m_sceneAfterLoading);
    }

    /// <summary>
    /// On resume the connection is checked again, since it may have changed while the app was
    /// paused; pausing itself does nothing.
    /// </summary>
    void OnApplicationPause(bool a_paused)
    {
        if (a_paused)
        {

        }
        else
        {
            RefreshCheckInternetConnection();
        }
    }

    void OnApplicationExit()
    {

    }


    /**
     * User info
     */
    public void SetUserOnlineIndex(int a_id)
    {
        EncryptedPlayerPrefs.SetInt("UserOnlineIDIndex", a_id);
    }

    public int GetUserOnlineIndex()
    {
        // Returns 0 until an account check, creation or load stores an index.
        return EncryptedPlayerPrefs.GetInt("UserOnlineIDIndex", 0);
    }

    public void SetUserID(string a_id)
    {
        EncryptedPlayerPrefs.SetString("UserID", a_id);
    }

    /// <summary>
    /// Checks in order: the inspector override, then the stored ID, then the device ID. For
    /// example, with the override on and m_officalAccountID 1 it returns "1" whatever is stored.
    /// </summary>
    public string GetUserID()
    {
        if (m_useOfficalAccountID)
        {
            return m_officalAccountID.ToString();
        }

        // After ProcessLoadAccount stores the server's device_id, that value is returned instead
        // of the local device ID.
        return EncryptedPlayerPrefs.GetString("UserID", SystemInfo.deviceUniqueIdentifier);
    }

    public void SetFacebookID(string a_id)
    {
        EncryptedPlayerPrefs.SetString("FacebookID", a_id);
    }

    public void ClearFacebookID()
    {
        EncryptedPlayerPrefs.DeleteKey("FacebookID");
    }

    public string GetFacebookID()
    {
        // An empty result means no linked Facebook ID; AccountInitWWWForm switches the account
        // identity when one is present.
        return EncryptedPlayerPrefs.GetString("FacebookID", string.Empty);
    }

    public void SetSupportID(string a_id)
    {
        EncryptedPlayerPrefs.SetString("SupportID", a_id);
    }

    public string GetSupportID()
    {
        return EncryptedPlayerPrefs.GetString("SupportID", SystemInfo.deviceUniqueIdentifier);
    }

    

    /**
     *
     * Player Info
     */
    public void CreatePlayer()
    {
        int id = 0;
        int index_count = GetPlayerIndexCount();
        if (index_count <= 0)
        {
            Player player = new Player();

            player.SetName("Player " + GetUserID());
            player.SetID(id);
            ConstantObj.Instance.SavePlayerAttributes(player);

            ConstantObj.Instance.SetCurrentPlayer(player);
        }
        else
        {
            Player player = new Player();
            player.SetID(id);
            ConstantObj.Instance.LoadPlayerAttributes(player);

            ConstantObj.Instance.SetCurrentPlayer(player);
        }
    }

    /// <summary>
    /// Builds the key "Player-&lt;unique ID&gt;-&lt;player ID&gt;", with "-hidden" added for the
    /// deletion marker. For example, player 2 hidden gives "Player-&lt;unique ID&gt;-2-hidden". A
    /// null player gives an empty string.
    /// </summary>
    public string PlayerNameString(Player a_player, bool a_hidden = false)
    {
        if (a_player != null)
        {
            string hide_str = string.Empty;
            if (a_hidden)
            {
                hide_str = "-hidden";
            }

            return "Player-" + GetUniqueID() + "-" + a_player.GetID() + hide_str;
        }
        return string.Empty;
    }

    /// <summary>
    /// Produces the same key as the Player overload, so counting and hidden checks by index line up
    /// with saved records.
    /// </summary>
    public string PlayerNameString(int a_playerID, bool a_hidden = false)
    {
        string hide_str = string.Empty;
        if (a_hidden)
        {
            hide_str = "-hidden";
        }
        return "Player-" + GetUniqueID() + "-" + a_playerID + hide_str;
    }

    public void SavePlayerAttributes(Player a_player)
    {
        // The player's name is the stored value, and a non-empty value is what GetPlayerIndexCount
        // counts.
        EncryptedPlayerPrefs.SetString(PlayerNameString(a_player), a_player.GetName());
    }

    public void LoadPlayerAttributes(Player a_player)
    {
        // The current name is the default, so a missing record leaves the name unchanged.
        a_player.SetName(EncryptedPlayerPrefs.GetString(PlayerNameString(a_player), a_player.GetName()));
    }

    /// <summary>
    /// Counts consecutive player IDs from 0 that have a non-empty saved name and stops at the first
    /// gap. Saved IDs 0, 1 and 3 give 2. Hidden players keep their name entry, so they still count.
    /// </summary>
    public int GetPlayerIndexCount()
    {
        int i = 0;
        while (EncryptedPlayerPrefs.GetString(PlayerNameString(i), string.Empty) != string.Empty)
        {
            i++;
        }

        return i;
    }

    /// <summary>
    /// New IDs equal the current count, so IDs are handed out densely from 0.
    /// </summary>
    public int GetNextPlayerID()
    {
        return GetPlayerIndexCount();
    }

    public Player GetCurrentPlayer()
    {
        return m_currentPlayer;
    }

    public void SetCurrentPlayer(Player a_player)
    {
        m_currentPlayer = a_player;
        // a_player must not be null, because its ID is read here to set
        // LevelSerializer.PlayerName.
        LevelSerializer.PlayerName = m_currentPlayer.GetID().ToString();
    }

    /// <summary>
    /// Nothing is removed. The player's builds are deleted and hidden, then a "-hidden" key is set
    /// to "true". The name entry stays, so player counts and later IDs do not shift.
    /// </summary>
    public void DeletePlayer(Player a_player)
    {
        if (a_player != null &&
            EncryptedPlayerPrefs.HasKey(PlayerNameString(a_player)))
        {
            DeleteAllBuilds(a_player);
            EncryptedPlayerPrefs.SetString(PlayerNameString(a_player, true), "true"); //hack way of deleting
        }
    }

    public bool IsPlayerHidden(int a_playerIndex)
    {
        // Only the exact text "true" marks a player hidden; a missing key defaults to "false".
        if (EncryptedPlayerPrefs.GetString(PlayerNameString(a_playerIndex, true), "false") == "true")
        {
            return true;
        }

        return false;
    }

    public string BuildNameString()
    {
        return BuildNameString(m_currentPlayer, m_currentBuild);
    }

    public string BuildNameString(Build a_build)
    {
        return BuildNameString(m_currentPlayer, a_build);
    }

    public string BuildNameString(int a_buildID)
    {
        return BuildNameString(m_currentPlayer, a_buildID);
    }

    /// <summary>
    /// The player is only checked for null. The key is "&lt;unique ID&gt;-&lt;build ID&gt;", plus
    /// "-hidden" and/or "-online_id". For example, build 4 with the online flag gives "&lt;unique
    /// ID&gt;-4-online_id". A null player or build gives an empty string.
    /// </summary>
    public string BuildNameString(Player a_player, Build a_build, bool a_hidden = false, bool a_onlineID = false)
    {
        if (a_player != null && a_build != null)
        {
            string hide_str = string.Empty;
            if (a_hidden)
            {
                hide_str = "-hidden";
            }

            string online_id_str = string.Empty;
            if (a_onlineID)
            {
                online_id_str = "-online_id";
            }

            return GetUniqueID() + "-" + a_build.GetID() + hide_str + online_id_str;
        }
        return string.Empty;
    }

    /// <summary>
    /// Same key format from a raw build ID; used by the counting and delete-all loops.
    /// </summary>
    public string BuildNameString(Player a_player, int a_buildID, bool a_hidden = false, bool a_onlineID = false)
    {

        if (a_player != null)
        {
            string hide_str = string.Empty;
            if (a_hidden)
            {
                hide_str = "-hidden";
            }

            string online_id_str = string.Empty;
            if (a_onlineID)
            {
                online_id_str = "-online_id";
            }

            return GetUniqueID() + "-" + a_buildID + hide_str + online_id_str;
        }
        return string.Empty;
    }

    /// <summary>
    /// Same key format without any null check, so IsBuildHidden can look up by index alone.
    /// </summary>
    public string BuildNameString(int a_playerID, int a_buildID, bool a_hidden = false, bool a_onlineID = false)
    {
        string hide_str = string.Empty;
        if (a_hidden)
        {
            hide_str = "-hidden";
        }

        string online_id_str = string.Empty;
        if (a_onlineID)
        {
            online_id_str = "-online_id";
        }

        return GetUniqueID() + "-" + a_buildID + hide_str + online_id_str;
    }

    public void SaveBuildAttributes(Player a_player, Build a_build)
    {
        // The build name is the stored value, and a non-empty value is what GetBuildIndexCount
        // counts.
        EncryptedPlayerPrefs.SetString(BuildNameString(a_player, a_build), a_build.GetName());
    }

    public void SetLocalBuildsOnlineID(Player a_player, Build a_build, int a_onlineID)
    {
        // The online ID goes under the "-online_id" variant of the build key. The in-memory
        // current build is updated only when it is the same object as a_build.
        EncryptedPlayerPrefs.SetInt(BuildNameString(a_player, a_build, false, true), a_onlineID);

        if (m_currentBuild == a_build)
        {
            m_currentBuild.SetOnlineID(a_onlineID);
        }
    }

    public int GetLocalBuildsOnlineID(Player a_player, Build a_build)
    {
        // Returns 0 when no online ID has been stored for the build.
        if (EncryptedPlayerPrefs.GetInt(BuildNameString(a_player, a_build, false, true), 0) == 0)
        {
            return 0;
        }
        return EncryptedPlayerPrefs.GetInt(BuildNameString(a_player, a_build, false, true));
    }

    public void LoadBuildAttributes(Player a_player, Build a_build)
    {
        // The current name is the default, so a build with no record keeps its name.
        a_build.SetName(EncryptedPlayerPrefs.GetString(BuildNameString(a_player, a_build), a_build.GetName()));
    }

    /// <summary>
    /// Counts consecutive build IDs from 0 that have a non-empty saved name; a gap ends the count.
    /// Hidden builds keep their name and are still counted.
    /// </summary>
    public int GetBuildIndexCount(Player a_player)
    {
        int i = 0;
        while (EncryptedPlayerPrefs.GetString(BuildNameString(a_player, i), string.Empty) != string.Empty)
        {
            i++;
        }

        return i;
    }

    public int GetBuildIndexCountOnCurrentPlayer()
    {
        return GetBuildIndexCount(m_currentPlayer);
    }

    /**
     * Check if this is the first time the player has played, if so then true otherwise false
     */
    public bool IsPlayerBrandNew()
    {
        if (m_currentPlayer != null)
        {
            if (GetBuildIndexCount(m_currentPlayer) <= 1 && m_isNew)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The count is re-read on each pass. Hiding a build does not clear its name, so the bound
    /// stays fixed while the loop runs.
    /// </summary>
    public void DeleteAllBuilds(Player a_player)
    {
        for (int build_index = 0; build_index < GetBuildIndexCount(a_player); ++build_index)
        {
            // Local build files are named by their key plus the layout extension, for example
            // "<unique ID>-3.twb".
            string buildname = BuildNameString(a_player, build_index) + m_buildFileExt;
            string file_to_delete = Application.persistentDataPath + "/" + m_buildFolder + "/" + buildname;
            if (File.Exists(file_to_delete))
            {
                File.Delete(file_to_delete);
            }

            if (EncryptedPlayerPrefs.HasKey(BuildNameString(a_player, build_index)))
            {
                EncryptedPlayerPrefs.SetString(BuildNameString(a_player, build_index, true), "true"); //hack way of deleting
            }


            if (ScreenshotUtils.Instance)
            {
                // Screenshots are found by index through ScreenshotUtils, and only when that
                // singleton exists.
                file_to_delete = ScreenshotUtils.Instance.GetScreenshotLocation(build_index);
                if (File.Exists(file_to_delete))
                {
                    File.Delete(file_to_delete);
                }
            }
        }
    }

    /// <summary>
    /// Falls back to the current player and returns if there is none. Online and online-local
    /// builds use "&lt;online ID&gt;.twb" and also lose their ".llc" info cache; local builds get a
    /// hidden marker instead. The screenshot is deleted in both cases, and the success notice is
    /// shown whenever Notification exists.
    /// </summary>
    public void DeleteBuild(Build a_build, Player a_player = null, bool a_isOnlineBuild = false)
    {
        if (a_player == null)
        {
            a_player = m_currentPlayer;
        }

        if (a_player == null)
        {
            return;
        }
        string build_name = BuildNameString(a_player, a_build) + m_buildFileExt;

        // Online builds are stored under their online ID rather than the device-and-build key.
        if (a_build.IsOnline() || a_build.IsOnlineLocal())
        {
            build_name = GetLayoutOnlineFilename(a_build);
        }

        string file_to_delete = Application.persistentDataPath + "/" + m_buildFolder + "/" + build_name;
        if (File.Exists(file_to_delete))
        {
            File.Delete(file_to_delete);
        }

        if (!a_build.IsOnline() && !a_build.IsOnlineLocal())
        {
            if (EncryptedPlayerPrefs.HasKey(BuildNameString(a_player, a_build)))
            {
                EncryptedPlayerPrefs.SetString(BuildNameString(a_player, a_build, true), "true"); //hack way of deleting
            }
        }
        else
        {
            file_to_delete = Application.persistentDataPath + "/" + m_buildFolder + "/" + GetLayoutOnlineLocalCacheFilename(a_build);
            if (File.Exists(file_to_delete))
            {
                File.Delete(file_to_delete);
            }
        }

        if (ScreenshotUtils.Instance)
        {
            file_to_delete = ScreenshotUtils.Instance.GetScreenshotLocation(a_build, a_build.IsOnline() || a_build.IsOnlineLocal());
            if (File.Exists(file_to_delete))
            {
                File.Delete(file_to_delete);
            }
        }

        if (Notification.Instance)
        {
            Notification.Instance.Show("Layout deleted successful", Notification.NotificationStatus.SUCCESS, -1);
        }
    }

    public bool IsBuildHidden(int a_playerIndex, int a_buildIndex)
    {
        // Looks up by index alone, matching the key format the other overloads write.
        if (EncryptedPlayerPrefs.GetString(BuildNameString(a_playerIndex, a_buildIndex, true), "false") == "true")
        {
            return true;
        }

        return false;
    }

    public int GetNextBuildID(Player a_player)
    {
        // The next build ID equals the current count, so IDs stay dense from 0.
        return GetBuildIndexCount(a_player);
    }

    public Build GetCurrentBuild()
    {
        return m_currentBuild;
    }

    public void SetCurrentBuild(Build a_build)
    {
        m_currentBuild = a_build;
    }



    //check local saves only (online if a_isOnline == true)
    public bool CheckCurrentBuildSaveExists(bool a_isOnline)
    {
        bool saveExists = File.Exists(Application.persistentDataPath + "/" + m_buildFolder + "/" + GetCurrentBuildFilename(a_isOnline));
        return saveExists;
    }

    /// <summary>
    /// Local builds are checked by key name and online or online-local builds by online ID. A null
    /// build or any other status gives false.
    /// </summary>
    public bool CheckBuildSaveExists(Build a_build)
    {
        bool saveExists = false;

        if (a_build != null)
        {
            if (a_build.IsLocal())
            {
                saveExists = File.Exists(Application.persistentDataPath + "/" + m_buildFolder + "/" + BuildNameString(m_currentPlayer, a_build) + m_buildFileExt);
            }
            else if (a_build.IsOnline() || a_build.IsOnlineLocal())
            {
                saveExists = File.Exists(Application.persistentDataPath + "/" + m_buildFolder + "/" + GetLayoutOnlineFilename(a_build));
            }
        }

        return saveExists;
    }

    public bool CheckCurrentBuildScreenshotExists(bool a_isOnlineBuild = false)
    {
        bool saveExists = File.Exists(Application.persistentDataPath + "/" + m_screenshotsFolder + "/" + GetCurrentBuildScreenshotFilename(a_isOnlineBuild));
        return saveExists;
    }

    /// <summary>
    /// Local screenshots use the build key plus ".png"; online ones use "&lt;online ID&gt;.png".
    /// </summary>
    private string GetCurrentBuildScreenshotFilename(bool a_isOnlineBuild = false)
    {
        string build_name = string.Empty;
        if (!a_isOnlineBuild)
        {
            build_name = BuildNameString(m_currentPlayer, m_currentBuild) + m_screenshotFileExt;
        }
        else
        {
            build_name = GetLayoutScreenshotOnlineFilename();
        }
        return build_name;
    }

    /// <summary>
    /// Local saves use the build key plus ".twb"; online ones use "&lt;online ID&gt;.twb". Both
    /// need a current build.
    /// </summary>
    public string GetCurrentBuildFilename(bool a_isOnlineBuild = false)
    {
        string build_name = string.Empty;
        if (!a_isOnlineBuild)
        {
            build_name = BuildNameString(m_currentPlayer, m_currentBuild) + m_buildFileExt;
        }
        else
        {
            build_name = GetLayoutOnlineFilename();
        }
        return build_name;
    }

    /// <summary>
    /// The server-side upload name depends only on the user ID, for example "&lt;user ID&gt;.twb",
    /// not on which build is sent.
    /// </summary>
    private string GetCurrentBuildFilenameToUploadTmp()
    {
        return GetUserID() + m_buildFileExt;
    }

    private string GetCurrentBuildScreenshotFilenameToUploadTmp()
    {
        return GetUserID() + m_screenshotFileExt;
    }

    /// <summary>
    /// Uses the default, local-form filename, so it removes only the local save of the current
    /// build.
    /// </summary>
    public void DeleteCurrentBuildSaveFile()
    {
        if (File.Exists(Application.persistentDataPath + "/" + m_buildFolder + "/" + GetCurrentBuildFilename()))
        {
            File.Delete(Application.persistentDataPath + "/" + m_buildFolder + "/" + GetCurrentBuildFilename());
        }
    }

    /// <summary>
    /// Clears the old local file first, then serializes to the folder-relative path, the same form
    /// LoadBuildFromFile hands to LevelSerializer. When a_isLocal is false the layout is written
    /// under its online-ID name. A screenshot is taken only when ScreenshotUtils and WorldCamera
    /// both exist.
    /// </summary>
    public void SaveCurrentBuild(bool a_isLocal)
    {
        DeleteCurrentBuildSaveFile();
        LevelSerializer.SerializeLevelToFile(m_buildFolder + "/" + GetCurrentBuildFilename(!a_isLocal));

        if (ScreenshotUtils.Instance && WorldCamera.Instance)
        {
            ScreenshotUtils.Instance.TakeScreenshot(WorldCamera.Instance.camera);
        }
    }

    public void SaveCurrentBuildToServer()
    {
    }

    /// <summary>
    /// Existence is checked at the absolute path while LevelSerializer gets the folder-relative
    /// path. A missing file does nothing and reports nothing.
    /// </summary>
    public void LoadBuildFromFile(string a_filename)
    {
        /***********
         *
         * Load from file C#
         * */
        string fullURL = Application.persistentDataPath + "/" + m_buildFolder + "/" + a_filename;

        if (File.Exists(fullURL))
        {
            Handheld.ClearShaderCache();
            LevelSerializer.LoadSavedLevelFromFile(m_buildFolder + "/" + a_filename);
        }
    }

    private void UploadCompleted(Exception e)
    {
        if (e != null)
        {
            Debug.Log("Error");
            Debug.Log(e.ToString());
            Debug.Log(transform.position.ToString());
        }
        else
        {
            Debug.Log("Succeeded");
        }
    }

    /// <summary>
    /// Deletes the local save, then loads as new with the reset flag, so the build reopens fresh
    /// but is no longer counted as new.
    /// </summary>
    public void RestartCurrentBuild()
    {
        DeleteCurrentBuildSaveFile();
        LoadCurrentBuild(true, true);
    }

    /// <summary>
    /// There are two paths. A new build logs analytics when possible, turns on autosave and goes to
    /// the game scene through Loading. An existing build needs a non-null m_currentBuild: it sets
    /// the load-from-file flags and loads the Loading scene directly.
    /// </summary>
    public void LoadCurrentBuild(bool a_isNew = false, bool a_buildWasReset = false)
    {
        Handheld.ClearShaderCache();

        m_isNew = a_isNew;

        if (m_isNew)
        {
            if (a_buildWasReset)
            {
                // The outer check has already passed, so a reset build still takes the new-build
                // path. From here on, m_isNew reads false, for example for IsPlayerBrandNew.
                m_isNew = false; //load layout, not new from that point, ready for user stats to track correctly
            }
            

            if (m_currentBuild != null)
            {
                // Analytics are logged only when a current build exists and StatsController is
                // present.
                Dictionary<string, string> actionMap = new Dictionary<string, string>();
                actionMap.Add("New Map Name", m_currentBuild.GetName());

                if (StatsController.Instance)
                {
                    StatsController.Instance.LogEventWithParameters("Loading Map", actionMap);
                }
            }

            SetAutoSaveOnStart(true);
            LoadLevel(GameSceneName);
        }
        else
        {
            Dictionary<string, string> actionMap = new Dictionary<string, string>();
            bool isOnlineBuild = true;
            // Only local builds turn on autosave here; online builds load without it.
            if (m_currentBuild.IsLocal())
            {
                SetAutoSaveOnStart(true);
                isOnlineBuild = false;
                actionMap.Add("Local Map Name", m_currentBuild.GetName());
            }
            else
            {
                // Online entries join the online ID and name, for example "42-Harbour".
                actionMap.Add("Online Map Name", m_currentBuild.GetOnlineID() + "-" + m_currentBuild.GetName());
            }

            if (StatsController.Instance)
            {
                StatsController.Instance.LogEventWithParameters("Loading Map", actionMap);
            }

            // These flags are left for whatever reads LoadFromFile and LoadFromFileIsOnlineBuild
            // once the Loading scene is up.
            m_loadFromFile = true;
            m_loadFromFileIsOnlineBuild = isOnlineBuild;
            LoadLevel(LoadingSceneName, true);
        }
    }

    /*
     * 
     * GameObject Helper Functions
     * 
     */
    public GameObject AddChild(GameObject parent, GameObject a_obj)
    {
        // Parents a_obj under parent, resets its local position, rotation and scale, and copies
        // the parent's layer onto it alone. If either object is null, a_obj comes back unchanged.
        if (a_obj != null && parent != null)
        {
            Transform t = a_obj.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            a_obj.layer = parent.layer;
        }
        return a_obj;
    }




    /*
     * Deal with account ops
     * 
     * */
    private IEnumerator InitUserOnInternetFail()
    {
        // Starts a probe, or joins the one already running, then waits two frames and polls until
        // it finishes.
        RefreshCheckInternetConnection();

        yield return null;
        yield return null;


        while (m_refreshingInternet) //delaying on the account info request, waiting for results...
        {
            yield return null;
        }

        // If still offline, nothing more happens; the account chain restarts only when InitUser is
        // called again.
        if (!IsConnectedToInternet())
        {
        }
        else
        {
            InitUser();
        }
    }

    public void InitUser()
    {
        if (m_debug)
        {
            print("InitUser()");
        }

        // Blocks a second InitUser while an account check, creation or load is already under way.
        if (m_transitioningInitUser == false)
        {
            m_transitioningInitUser = true;

            // Offline calls hand off to the retry coroutine and clear the guard at once, so that
            // retry can call InitUser again.
            if (!IsConnectedToInternet())
            {
                StartCoroutine(InitUserOnInternetFail());
                m_transitioningInitUser = false;
                return;
            }

            // Cleared so IsAccountLoaded reports false until the new load or creation completes.
            m_accountLoaded = false;

            if (m_debug)
            {
                print("InitUser()->ProcessInitUser()");
            }


            StartCoroutine(ProcessInitUser());
        }
    }

    /// <summary>
    /// Asks the server whether the account exists, waits half a second, then polls until the check
    /// ends. It loads an existing account; otherwise it posts "create" and stores the returned
    /// online index.
    /// </summary>
    private IEnumerator ProcessInitUser()
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        CheckIfAccountExists();
        yield return new WaitForSeconds(0.5f);

        // CheckIfAccountExists sets this flag before it returns, so the loop cannot miss a check
        // that is still running.
        while (m_checkingIfAccountExits) //ensure that has finished checking if the account exists so that this one doesn't try and make a new account without un-necessary overhead
        {
            yield return null;
        }

        if (m_accountExists) //if account exists then just load the account, else create new one with loaded account
        {
            LoadAccount();
            m_transitioningInitUser = false;
            yield break;
        }

        string url = m_appScripts + "user_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = AccountInitWWWForm("create");

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }

            m_transitioningInitUser = false;
        }
        else
        {
            if (m_debug)
            {
                print("Account Created, Results = " + www.text);
            }


            // A non-empty reply is the new online index as integer text; for example, "17" stores
            // 17.
            if (www.text != string.Empty)
            {
                SetUserOnlineIndex(int.Parse(www.text));
            }

            // A created account is marked existing and loaded directly, without a separate load
            // request.
            m_accountExists = true;
            m_transitioningInitUser = false;
            AccountLoaded();
        }
    }

    /// <summary>
    /// Resets the previous answer before asking, so a failed request leaves m_accountExists false.
    /// </summary>
    private void CheckIfAccountExists()
    {
        if (m_transitioningCheckingAccountExists == false)
        {
            m_accountExists = false;
            m_transitioningCheckingAccountExists = true;

            m_checkingIfAccountExits = true;
            StartCoroutine(ProcessCheckIfAccountExists());
        }
    }

    private IEnumerator ProcessCheckIfAccountExists()
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "user_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = AccountInitWWWForm("check");

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }

            m_transitioningCheckingAccountExists = false;
            m_checkingIfAccountExits = false;
        }
        else
        {
            if (m_debug)
            {
                print("Account Checked, Results = " + www.text);
            }


            // An empty reply means no account exists. A non-empty one is the account's online
            // index, stored and taken as proof the account exists.
            if (www.text != string.Empty)
            {
                SetUserOnlineIndex(int.Parse(www.text));
                m_accountExists = true;
            }
            // Both flags are cleared on success and on error, so ProcessInitUser's polling loop
            // always ends once the request returns.
            m_transitioningCheckingAccountExists = false;

            m_checkingIfAccountExits = false;
        }
    }

    private void LoadAccount()
    {
        if (m_transitioningLoadAccount == false)
        {
            m_transitioningLoadAccount = true;

            StartCoroutine(ProcessLoadAccount());
        }
    }

    private IEnumerator ProcessLoadAccount()
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "user_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = AccountInitWWWForm("load");

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }

            m_transitioningLoadAccount = false;
        }
        else
        {
            if (m_debug)
            {
                print("Account Load, Results = " + www.text);
            }

            

            // Expects an object whose "account" entry holds a "data" list. The seven string fields
            // are copied from the first row. If "account" is missing or the list is empty, nothing
            // is stored but the account is still marked loaded.
            var N = MiniJSON.Json.Deserialize(www.text);
            Dictionary<string, object> dict = N as Dictionary<string, object>;

            Dictionary<string, string> account = new Dictionary<string, string>();
            List<System.Object> data_obj = new List<System.Object>();

            object root_obj = null;
            if (dict.TryGetValue("account", out root_obj))
            {
                data_obj = (List<System.Object>)((Dictionary<string, object>)root_obj)["data"];

                if (data_obj.Count > 0)
                {
                    Dictionary<string, object> data_dict = (Dictionary<string, object>)data_obj[0];

                    account["id"] = (string)data_dict["id"];
                    account["username"] = (string)data_dict["username"];
                    account["register_timestamp"] = (string)data_dict["register_timestamp"];
                    account["last_updated_timestamp"] = (string)data_dict["last_updated_timestamp"];
                    account["facebook_id"] = (string)data_dict["facebook_id"];
                    account["disabled"] = (string)data_dict["disabled"];
                    account["device_id"] = (string)data_dict["device_id"];
                }
            }

            // Of the copied fields, only "id" becomes the online index and "device_id" becomes the
            // stored user ID, which GetUserID then returns.
            if (account.Count > 0)
            {
                SetUserOnlineIndex(int.Parse(account["id"]));
                SetUserID(account["device_id"]);
            }


            m_transitioningLoadAccount = false;
            AccountLoaded();
        }
    }

    /// <summary>
    /// The account identity is the device ID, or the Facebook ID when one is linked. The verifier
    /// is the lower-case MD5 hex of "&lt;device ID&gt;:&lt;identity&gt;:" plus m_secretKey. With no
    /// Facebook ID, device "abc" hashes "abc:abc:" plus the key.
    /// </summary>
    private WWWForm AccountInitWWWForm(string a_status)
    {
        WWWForm form = new WWWForm();

        string guid = SystemInfo.deviceUniqueIdentifier;
        if (!string.IsNullOrEmpty(Instance.GetFacebookID()))
        {
            guid = Instance.GetFacebookID();
            form.AddField("use_facebook_id", "true");
            form.AddField("facebook_id", Instance.GetFacebookID());
        }

        form.AddField("status", a_status);
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        // "guid" always carries the device ID, while "id" carries the Facebook ID when one is
        // linked.
        form.AddField("guid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("id", guid);

        MD5 md5Hash = MD5.Create();

        string verifier = GetMd5Hash(md5Hash, SystemInfo.deviceUniqueIdentifier + ":" + guid + ":" + m_secretKey);

        if (m_debug)
        {
            print("guid: " + SystemInfo.deviceUniqueIdentifier);
        }

        if (m_debug)
        {
            print("id: " + guid);
        }

        if (m_debug)
        {
            print("verifier: " + verifier);
        }

        form.AddField("verifier", verifier);

        return form;
    }

    private void AccountLoaded()
    {
        m_accountLoaded = true;
    }

    /// <summary>
    /// Both the existence check and the load must have succeeded; every upload entry point requires
    /// this.
    /// </summary>
    public bool IsAccountLoaded()
    {
        if (!m_accountExists)
        {
            return false;
        }
        if (!m_accountLoaded)
        {
            return false;
        }

        return true;
    }

    /*
    * 
    * Deal with layout operations
    * 
    */
    public void UploadLayout(string a_tmpFilename)
    {
        if (IsAccountLoaded())
        {
            StartCoroutine(ProcessUploadLayout(a_tmpFilename));
        }
    }

    /// <summary>
    /// Checks whether the current build already has a server record, waits half a second, then
    /// polls until the check ends. It updates the record if one exists and creates one otherwise.
    /// </summary>
    private IEnumerator ProcessUploadLayout(string a_tmpFilename)
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        // CheckIfLayoutExists has no re-entry guard; it sets the polled flag synchronously before
        // starting its request.
        CheckIfLayoutExists();
        yield return new WaitForSeconds(0.5f);

        while (m_checkingIfLayoutExits) //ensure that has finished checking if the layout exists before creating a new one
        {
            yield return null;
        }

        if (m_layoutExists) //if layout exists then just update it, else create a new one
        {
            UpdateLayout(a_tmpFilename);
            yield break;
        }


        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = LayoutDataWWWForm("create", a_tmpFilename);

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }

            UploadFailed(www.error);
            yield break;
        }
        else
        {
            if (m_debug)
            {
                print("Layout Created, Results = " + www.text);
            }

            // The create reply is the new online ID. For example, "42" stores 42 under the build's
            // "-online_id" key and on the current build, so later uploads of it send an id.
            if (!string.IsNullOrEmpty(www.text))
            {
                SetLocalBuildsOnlineID(m_currentPlayer, m_currentBuild, int.Parse(www.text));

                if (m_debug)
                {
                    print("int.Parse(www.text): " + int.Parse(www.text));
                }
            }

            
        }

        // Success hides the upload progress and shows a notice; failure was handled earlier by
        // UploadFailed.
        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowUploadProgress(false);
        }

        if (Notification.Instance)
        {
            Notification.Instance.Show("New upload successful", Notification.NotificationStatus.SUCCESS);
        }
    }

    private void CheckIfLayoutExists()
    {
        m_checkingIfLayoutExits = true;
        StartCoroutine(ProcessCheckIfLayoutExists());
    }

    /// <summary>
    /// An error leaves m_layoutExists as it was. On both success and error the polled flag is
    /// cleared at the end.
    /// </summary>
    private IEnumerator ProcessCheckIfLayoutExists()
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = LayoutDataWWWForm("check");
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }
        }
        else
        {
            if (m_debug)
            {
                print("ProcessCheckIfLayoutExists Checked, Results = " + www.text);
            }

            m_layoutExists = false;
            // Any non-empty reply counts as "layout exists".
            if (www.text != string.Empty)
            {
                m_layoutExists = true;
            }
        }
        m_checkingIfLayoutExits = false;
    }

    private void UpdateLayout(string a_tmpFilename)
    {
        StartCoroutine(ProcessUpdateLayout(a_tmpFilename));
    }

    private IEnumerator ProcessUpdateLayout(string a_tmpFilename)
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        // The update form identifies the layout through the current build's online ID, which is
        // added only when greater than 0.
        WWWForm form = LayoutDataWWWForm("update", a_tmpFilename);

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }

            UploadFailed(www.error);
            yield break;
        }
        else
        {
            if (m_debug)
            {
                print("Layout Updated, Results = " + www.text);
            }
        }

        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowUploadProgress(false);
        }

        if (Notification.Instance)
        {
            Notification.Instance.Show("Upload update successful", Notification.NotificationStatus.SUCCESS);
        }
    }

    /// <summary>
    /// Makes a_build current, because LayoutDataWWWForm reads the name and online ID from
    /// m_currentBuild. Local files and records are left alone, and the reply is only logged.
    /// </summary>
    public void DeleteLayoutOnline(Build a_build)
    {
        if (a_build == null)
        {
            return;
        }
        SetCurrentBuild(a_build);

        StartCoroutine(ProcessDeleteLayoutOnline());
    }


    private IEnumerator ProcessDeleteLayoutOnline()
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        WWWForm form = LayoutDataWWWForm("delete");

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }
        }
        else
        {
            if (m_debug)
            {
                print("Layout Deleted, Results = " + www.text);
            }
        }
    }

    public void SearchLayoutOnline(string a_searchStr, MainMenu.OnlineLayoutListing a_listingStatus, int a_listingLimit = 100)
    {
        StartCoroutine(ProcessSearchLayoutOnline(a_searchStr, a_listingStatus, a_listingLimit));
    }

    /// <summary>
    /// Shows the search progress first and hides it again when offline or on an error. A successful
    /// reply goes to MainMenu unparsed, tagged as online builds.
    /// </summary>
    private IEnumerator ProcessSearchLayoutOnline(string a_searchStr, MainMenu.OnlineLayoutListing a_listingStatus, int a_listingLimit = 100)
    {
        if (Instance != this)
        {
            yield break;
        }

        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowOnlineSearchingProgress(true);
        }

        if (!IsConnectedToInternet())
        {
            if (MainMenu.Instance)
            {
                MainMenu.Instance.ShowOnlineSearchingProgress(false);
            }
            yield break;
        }

        string listingStatusStr = "last_updated";

        // NEWEST maps to "last_updated" and BEST to "votes"; any other value keeps the
        // "last_updated" default.
        switch (a_listingStatus)
        {
            case MainMenu.OnlineLayoutListing.NEWEST:
                listingStatusStr = "last_updated";
                break;
            case MainMenu.OnlineLayoutListing.BEST:
                listingStatusStr = "votes";
                break;
        }

        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        // The form builder also adds the current build's name and ID when one exists, so searches
        // carry them too.
        WWWForm form = LayoutDataWWWForm("search", string.Empty, a_searchStr, listingStatusStr, a_listingLimit);

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (MainMenu.Instance)
            {
                MainMenu.Instance.ShowOnlineSearchingProgress(false);
            }

            if (m_debug)
            {
                print("www.error: " + www.error);
            }
        }
        else
        {
            if (m_debug)
            {
                print("Layout Searched, Results = " + www.text);
            }

            if (MainMenu.Instance)
            {
                MainMenu.Instance.LoadOnlineLayouts(www.text, Build.BuildStatus.ONLINE);
            }
        }
    }

    public void VoteOnLayoutOnline(int a_layoutID)
    {
        StartCoroutine(ProcessVoteOnLayoutOnline(a_layoutID));
    }

    private IEnumerator ProcessVoteOnLayoutOnline(int a_layoutID)
    {
        if (Instance != this)
        {
            yield break;
        }

        if (!IsConnectedToInternet())
        {
            yield break;
        }

        string url = m_appScripts + "layout_func.php";
        if (m_debug)
        {
            print("URL: " + url);
        }

        // The request identifies the layout only through m_currentBuild's online ID; a_layoutID is
        // used just for the local record after success.
        WWWForm form = LayoutDataWWWForm("vote");

        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            if (m_debug)
            {
                print("www.error: " + www.error);
            }
        }
        else
        {
            if (m_debug)
            {
                print("Layout Voted On, Results = " + www.text);
            }

            RegisterVote(a_layoutID);
        }
    }

    /// <summary>
    /// Scans "vote0", "vote1", and so on until a slot reads 0. With vote0=42 and vote1=7, checking
    /// 7 returns true at slot 1, and checking 9 returns false at slot 2. A layout ID of 0 cannot be
    /// recorded, because 0 marks the end.
    /// </summary>
    public bool HasVotedOnLayout(int a_layoutID)
    {
        int i = 0;
        while (EncryptedPlayerPrefs.GetInt("vote" + i, 0) != 0)
        {
            if (EncryptedPlayerPrefs.GetInt("vote" + i, 0) == a_layoutID)
            {
                return true;
            }
            ++i;
        }
        return false;
    }

    /// <summary>
    /// Appends at the first empty slot. With two votes stored, the new ID goes to "vote2".
    /// </summary>
    public void RegisterVote(int a_layoutID)
    {
        int i = 0;
        while (EncryptedPlayerPrefs.GetInt("vote" + i, 0) != 0)
        {
            ++i;
        }
        EncryptedPlayerPrefs.SetInt("vote" + i, a_layoutID);
    }

    /// <summary>
    /// Every field is always sent, with empty strings or defaults for the unused ones. Runs of
    /// whitespace in the build name become one underscore, so "My  New Map" becomes "My_New_Map".
    /// The verifier is the MD5 of "&lt;device ID&gt;:" plus m_secretKey and does not depend on the
    /// action or payload.
    /// </summary>
    private WWWForm LayoutDataWWWForm(string a_status, string a_tmpFilename = "", string a_searchStr = "",
        string a_listingStatusStr = "", int a_listingLimit = 100)
    {
        if (m_debug)
        {
            print("a_status: " + a_status);
        }

        WWWForm form = new WWWForm();

        if (m_currentBuild != null)
        {
            form.AddField("name", System.Text.RegularExpressions.Regex.Replace(m_currentBuild.GetName(), @"\s+", "_"));

            if (m_currentBuild.GetOnlineID() > 0)
            {
                form.AddField("id", m_currentBuild.GetOnlineID());

                if (m_debug)
                {
                    print("id: " + m_currentBuild.GetOnlineID());
                }
            }
        }

        form.AddField("vote", m_voteToIncBy);
        form.AddField("version", m_currentContentVersion.ToString());
        form.AddField("user_id", ConstantObj.Instance.GetUserID());
        form.AddField("guid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("status", a_status);
        form.AddField("tmp_filename", a_tmpFilename);
        form.AddField("search_str", a_searchStr);
        form.AddField("listing_status", a_listingStatusStr);
        form.AddField("listing_limit", a_listingLimit);

        MD5 md5Hash = MD5.Create();

        string verifier = GetMd5Hash(md5Hash, SystemInfo.deviceUniqueIdentifier + ":" + m_secretKey);

        if (m_debug)
        {
            print("guid: " + SystemInfo.deviceUniqueIdentifier);
        }

        if (m_debug)
        {
            print("user_id: " + ConstantObj.Instance.GetUserID());
        }
        
        if (m_debug)
        {
            print("verifier: " + verifier);
        }

        if (m_debug)
        {
            print("version: " + m_currentContentVersion);
        }

        form.AddField("verifier", verifier);

        if (m_debug)
        {
            print("LayoutDataWWWForm()");
        }
        return form;
    }

    /*
     * 
     *  Deal with file transfers
     * 
     */
    private void UploadFailed(string a_error)
    {
        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowUploadProgress(false);
        }

        if (Notification.Instance)
        {
            Notification.Instance.Show("Upload failed: " + a_error, Notification.NotificationStatus.ERROR);
        }
    }

    /// <summary>
    /// First step of the upload chain. It needs a loaded account and a non-null current build. The
    /// build's local or online status picks the local file, and the file is sent as "&lt;user
    /// ID&gt;.twb".
    /// </summary>
    public void UploadLayoutFile()
    {
        if (!IsAccountLoaded())
        {
            return;
        }

        string localLayoutURL = Application.persistentDataPath + "/" + m_buildFolder + "/" + GetCurrentBuildFilename(!m_currentBuild.IsLocal());
        string tmpLayoutFilename = GetCurrentBuildFilenameToUploadTmp();
        StartCoroutine(ProcessUploadLayoutFile(localLayoutURL, tmpLayoutFilename, false, string.Empty, string.Empty));
    }

    /// <summary>
    /// Reads the whole file, rejects it if it is over the size limit, posts it as "fileUpload", and
    /// on success starts the screenshot step. A short read ends the coroutine quietly.
    /// </summary>
    private IEnumerator ProcessUploadLayoutFile(string LocalFile, string RemoteFile, bool PasswordProtected, string User, string Pass)
    {
        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowUploadProgress(true);
        }


        FileStream fsSource = new FileStream(LocalFile, FileMode.Open, FileAccess.Read);

        // Read the source file into a byte array.
        byte[] bytes = new byte[fsSource.Length];
        // The length is cast to int, which matches the int size limit checked below.
        int numBytesToRead = (int)fsSource.Length;
        int numBytesRead = 0;

        while (numBytesToRead > 0)
        {
            // Read may return anything from 0 to numBytesToRead.
            int n = fsSource.Read(bytes, numBytesRead, numBytesToRead);

            // Stop when the end of the file is reached early.
            if (n == 0)
            {
                fsSource.Close();
                yield break;
            }

            numBytesRead += n;
            numBytesToRead -= n;
        }
        fsSource.Close();
        numBytesToRead = bytes.Length;

        // For example, a 1,073,741,825-byte file is one byte over the limit: it is logged and the
        // progress is hidden.
        if (numBytesToRead > m_maxFileSize)
        {
            Debug.Log("File Size is > " + m_maxFileSize + " bytes");
            
            if (MainMenu.Instance)
            {
                MainMenu.Instance.ShowUploadProgress(false);
            }

            yield break;
        }
        //***********************************************************************************

        WWWForm postForm = new WWWForm();
        postForm.AddField("action", "Upload Image");
        postForm.AddBinaryData("fileUpload", bytes, RemoteFile);


        //set digest hash
        MD5 md5Hash = MD5.Create();
        // The hash is the MD5 of the remote name followed by m_secretKey, for example "<user
        // ID>.twb" plus the key, and it travels in the query string.
        string hash = GetMd5Hash(md5Hash, RemoteFile + m_secretKey);



        string ComboUrl = m_appScripts + "layout_upload.php?RemoteFile=" + WWW.EscapeURL(RemoteFile) + "&&hash=" + hash;

        WWW www;

        // With credentials, the form is sent as raw data with an added Basic Authorization header
        // built from the base64 of "user:pass".
        if (PasswordProtected)
        {
            Hashtable postHeader = postForm.headers;
            byte[] rawData = postForm.data;
            postHeader["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(User + ":" + Pass));
            www = new WWW(ComboUrl, rawData, postHeader);
            Debug.Log("You are using a password protected resource");
        }
        else
        {
            www = new WWW(ComboUrl, postForm);
        }

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            UploadFailed(www.error);
            yield break;
        }
        Debug.Log(www.text);


        // Passes the remote layout name on, so the final create or update call can refer to the
        // uploaded file.
        UploadLayoutImageFile(RemoteFile);
    }

    /// <summary>
    /// Uploads the current build's screenshot when one exists and records the layout afterwards;
    /// without a screenshot it goes straight to recording the layout.
    /// </summary>
    public void UploadLayoutImageFile(string a_layoutFilename)
    {
        if (!IsAccountLoaded())
        {
            return;
        }

        string localImageURL = Application.persistentDataPath + "/" + m_screenshotsFolder + "/" + GetCurrentBuildScreenshotFilename(!m_currentBuild.IsLocal());
        string tmpImageFilename = GetCurrentBuildScreenshotFilenameToUploadTmp();
        if (CheckCurrentBuildScreenshotExists(!m_currentBuild.IsLocal()))
        {
            StartCoroutine(ProcessUploadLayoutImageFile(localImageURL, tmpImageFilename, a_layoutFilename, false, string.Empty, string.Empty));
        }
        else
        {
            UploadLayout(a_layoutFilename);
        }
    }

    /// <summary>
    /// Same read, size check and hashed post as the layout file step, applied to the screenshot,
    /// and it ends by calling UploadLayout.
    /// </summary>
    private IEnumerator ProcessUploadLayoutImageFile(string LocalFile, string RemoteFile, string a_layoutFilename, bool PasswordProtected, string User, string Pass)
    {
        if (MainMenu.Instance)
        {
            MainMenu.Instance.ShowUploadProgress(true);
        }


        FileStream fsSource = new FileStream(LocalFile, FileMode.Open, FileAccess.Read);

        // Read the source file into a byte array.
        byte[] bytes = new byte[fsSource.Length];
        int numBytesToRead = (int)fsSource.Length;
        int numBytesRead = 0;

        while (numBytesToRead > 0)
        {
            // Read may return anything from 0 to numBytesToRead.
            int n = fsSource.Read(bytes, numBytesRead, numBytesToRead);

            // Stop when the end of the file is reached early.
            if (n == 0)
            {
                fsSource.Close();
                yield break;
            }

            numBytesRead += n;
            numBytesToRead -= n;
        }
        fsSource.Close();
        numBytesToRead = bytes.Length;

        if (numBytesToRead > m_maxFileSize)
        {
            Debug.Log("File Size is > " + m_maxFileSize + " bytes");
            if (MainMenu.Instance)
            {
                MainMenu.Instance.ShowUploadProgress(false);
            }

            yield break;
        }
        //***********************************************************************************

        WWWForm postForm = new WWWForm();
        postForm.AddField("action", "Upload Image");
        postForm.AddBinaryData("fileUpload", bytes, RemoteFile);


        //set digest hash
        MD5 md5Hash = MD5.Create();
        string hash = GetMd5Hash(md5Hash, RemoteFile + m_secretKey);



        string ComboUrl = m_appScripts + "layout_upload.php?RemoteFile=" + WWW.EscapeURL(RemoteFile) + "&&hash=" + hash;

        WWW www;

        if (PasswordProtected)
        {
            Hashtable postHeader = postForm.headers;
            byte[] rawData = postForm.data;
            postHeader["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(User + ":" + Pass));
            www = new WWW(ComboUrl, rawData, postHeader);
            Debug.Log("You are using a password protected resource");
        }
        else
        {
            www = new WWW(ComboUrl, postForm);
        }

        yield return www;

        if (www.error != null)
        {
            Debug.Log(www.error);
            UploadFailed(www.error);
            yield break;
        }
        Debug.Log(www.text);

        // Last link of the chain: creates or updates the server record for the uploaded layout
        // file.
        UploadLayout(a_layoutFilename);
    }

    public string GetLayoutOnlineFolder()
    {
        // These online-ID helpers all read the current build, so it must not be null. Online ID 42
        // gives "42", "42.twb", "42.llc" or "42.png".
        return Instance.GetCurrentBuild().GetOnlineID().ToString();
    }

    public string GetLayoutOnlineFilename()
    {
        return Instance.GetCurrentBuild().GetOnlineID().ToString() + m_buildFileExt;
    }

    public string GetLayoutOnlineFilename(Build a_build)
    {
        return a_build.GetOnlineID().ToString() + m_buildFileExt;
    }

    public string GetLayoutOnlineLocalCacheFilename()
    {
        return Instance.GetCurrentBuild().GetOnlineID().ToString() + m_localCacheExt;
    }

    public string GetLayoutOnlineLocalCacheFilename(Build a_build)
    {
        return a_build.GetOnlineID().ToString() + m_localCacheExt;
    }

    /// <summary>
    /// Both forms end with a slash, so callers can append a file name directly.
    /// </summary>
    public string GetBuildFolder(bool a_absolute = true)
    {
        if (a_absolute)
        {
            return Application.persistentDataPath + "/" + m_buildFolder + "/";
        }
        return m_buildFolder + "/";
    }

    public string GetLayoutScreenshotOnlineFilename()
    {
        return Instance.GetCurrentBuild().GetOnlineID().ToString() + m_screenshotFileExt;
    }

    /// <summary>
    /// Writes a one-entry JSON document shaped data, layouts[0], layout0[0] with "count" set to
    /// "1". Every value is a quoted string and both timestamps are now. The file "&lt;online
    /// ID&gt;.llc" in the layouts folder is overwritten on each call.
    /// </summary>
    public void CacheOnlineLayoutInfoLocally()
    {
        if (m_currentBuild == null)
        {
            return;
        }

        int id = m_currentBuild.GetOnlineID();
        string user_id = m_currentBuild.GetOwnerID();
        string registered = DateTime.Now.ToString();
        string last_updated = DateTime.Now.ToString();
        string file_dir = m_currentBuild.GetFileLocation();
        string name = m_currentBuild.GetName();
        int votes = m_currentBuild.GetVotes();
        float version = m_currentBuild.GetVersion();

        string content = "{ \"data\": { \"layouts\": [ { \"count\": \"1\",";
        content += "\"layout0\": [ {";
        content += "\"id\": \"" + id + "\",";
        content += "\"user_id\": \"" + user_id + "\",";
        content += "\"registered\": \"" + registered + "\",";
        content += "\"last_updated\": \"" + last_updated + "\",";
        content += "\"file_dir\": \"" + file_dir + "\",";
        // Backslashes are escaped before quotes, so the backslashes added for quotes are not
        // doubled again. For example, a"b becomes a\"b.
        content += "\"name\": \"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
        content += "\"version\": \"" + version + "\",";
        content += "\"votes\": \"" + votes + "\"";
        content += "} ]";
        content += "} ] } }";

        File.WriteAllText(Application.persistentDataPath + "/" + m_buildFolder + "/" + GetLayoutOnlineLocalCacheFilename(), content);
    }

    /***********
     *
     * Debug function for display error messages
     * */
    public void DebugPrint(string a_str)
    {
        if (m_debug)
        {
            print (a_str);
        }
    }

    /// <summary>
    /// Stored in plain PlayerPrefs as 1 or 0, unlike the encrypted values above.
    /// </summary>
    public void SetTutorialComplete(bool a_complete)
    {
        if (a_complete)
        {
            PlayerPrefs.SetInt("TutorialComplete", 1);
        }
        else
        {
            PlayerPrefs.SetInt("TutorialComplete", 0);
        }
    }

    public bool IsTutorialComplete()
    {
        int tutorialComplete = PlayerPrefs.GetInt("TutorialComplete", 0);
        if (tutorialComplete == 0)
        {
            return false;
        }

        return true;
    }


    /**
 * Currency functions
 * Manipulate your currency with the functions below
 * 
 */

    /*
    *	Sets the amount of currency to the given amount
    *	@param	a_amount	The amount to set the currency to
    *	
    */
    public void SetCurrency(int a_amount)
    {
        // Negative amounts become 0, so removing 50 from a balance of 30 leaves 0.
        if (a_amount < 0)
            a_amount = 0;

        EncryptedPlayerPrefs.SetInt("Currency", a_amount);
    }

    /*
     * Fetches the current ammount of currency you have
     * @return	The currency you have
     */
    public int GetCurrency()
    {
        return EncryptedPlayerPrefs.GetInt("Currency", 0);
    }

    /* 
     * Removes currency from you
     * @param	a_amount	Amount to remove
     */
    public void RemoveCurrency(int a_amount)
    {
        // Goes through SetCurrency, so the clamp at 0 applies to every removal.
        SetCurrency(GetCurrency() - a_amount);
    }

    /*
     * Adds currency to your balance
     * @param	a_amount	Amount to add
     */
    public void AddCurrency(int a_amount)
    {
        SetCurrency(GetCurrency() + a_amount);
    }


    /* 
     * Makes a purchase and removes the given amount of currency from you
     * @param	a_amount	Amount of currency to remove
     * 
     */
    public void MakePurchase(int a_amount)
    {
        // Does not check the balance; CanPurchase is separate, and an overdraw is clamped to 0.
        RemoveCurrency(a_amount);
    }
    /*
     * Tests if you can make a purchase with your currency
     * @param	a_amount	Test if you can remove currency from you
     * 
     */
    public bool CanPurchase(int a_amount)
    {
        // A balance equal to the amount counts as affordable; for example, 30 can buy 30.
        if (GetCurrency() >= a_amount)
        {
            return true;
        }

        return false;
    }
    /*
     * Deletes the currency from your save
     */
    public void DeleteCurrency()
    {
        EncryptedPlayerPrefs.DeleteKey("Currency");
    }

    /// <summary>
    /// Only one credit can be pending at a time; calls made during the 0.25-second delay are
    /// dropped, so two taps within it credit once.
    /// </summary>
    public void PurchaseCurrency(int a_currency)
    {
        if (!m_transitioningCurrency)
        {
            m_transitioningCurrency = true;

            StartCoroutine(ProcessPurchaseCurrency(a_currency));
        }
    }

    private IEnumerator ProcessPurchaseCurrency(int a_currency)
    {
        if (Instance != this)
        {
            yield break;
        }

        yield return new WaitForSeconds(0.25f);

        // Credits the amount directly after the delay, with no other step before it.
        AddCurrency(a_currency);

        m_transitioningCurrency = false;
    }
}
