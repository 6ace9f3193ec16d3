/*
 * Shows a yes/no confirmation panel for deleting a player or layout, or for uploading or
 * downloading a layout. A caller passes the action and its targets to Show, which sets the label
 * text and stores them in fields. Clicking yes runs the stored action through ConstantObj and
 * MainMenu, then calls Reset and hides the panel. Clicking no only hides the panel, and the stored
 * fields stay until the next Show overwrites them. Only the first instance to wake becomes
 * Instance.
 */
using UnityEngine;

public class PanelMainMenuCheck : PanelBase
{
	public enum Status
	{
		NONE,
		DELETE_PLAYER,
		DELETE_BUILD,
		DELETE_BUILD_FROM_DISPLAY,
		UPLOAD,
		DOWNLOAD
	}

	/// <summary>
	/// Both buttons route to OnClickBtn, which tells them apart by comparing the sender with each
	/// button's game object.
	/// </summary>
	public UIButton m_btnCheckYes;
	public UIButton m_btnCheckNo;

	public UILabel m_label;

	/// <summary>
	/// Captured in Awake and restored by Show whenever no layout is passed.
	/// </summary>
	private string m_originalMsg = string.Empty;

	private Player m_currentPlayer;
	private Build m_currentBuild;

	private ListItemPlayer m_currentListItemPlayer;
	private ListItemBuild m_currentListItemBuild;

	/// <summary>
	/// Chooses which branch of OnClickBtn runs on yes; Show sets it and Reset puts it back to NONE.
	/// </summary>
	private Status m_status = Status.NONE;
	
	//singleton
	public static PanelMainMenuCheck Instance { get; set; }
	
	public override void Awake()
	{
		if (Instance != null)
		{
			// Destroy(this) removes only this component, so a duplicate's game object stays; Start
			// and OnClickBtn recheck Instance for that reason.
			Destroy(this);
			return;
		}
		else
		{
			Instance = this;
		}
		
		if (m_label)
		{
			m_originalMsg = m_label.text;
		}

		base.Awake();
	}
	
	void Start()
	{
		if (Instance != this)
		{
			return;
		}
		
		if (m_btnCheckYes)
		{
			UIEventListener.Get(m_btnCheckYes.gameObject).onClick += OnClickBtn;
		}

		if (m_btnCheckNo)
		{
			UIEventListener.Get(m_btnCheckNo.gameObject).onClick += OnClickBtn;
		}
	}
	
	private void OnClickBtn(GameObject a_obj)
	{
		if (Instance != this)
		{
			return;
		}

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}

		if (a_obj == m_btnCheckYes.gameObject)
		{
			if (m_status == Status.DELETE_PLAYER)
			{
				if (ConstantObj.Instance)
				{
					ConstantObj.Instance.DeletePlayer(m_currentPlayer);

					if (MainMenu.Instance)
					{
						MainMenu.Instance.RefreshPlayerScrollList();
					}

					if (m_currentListItemPlayer)
					{
						m_currentListItemPlayer.Kill();
					}
				}
			}
			else if (m_status == Status.DELETE_BUILD)
			{
				if (ConstantObj.Instance && MainMenu.Instance)
				{
					if (m_currentBuild != null)
					{
						// For online and online-local layouts the list item is reset to its online
						// state and is removed only for an online-local copy; the online list is
						// then refreshed.
						if (m_currentBuild.IsOnline() || m_currentBuild.IsOnlineLocal())
						{
							ConstantObj.Instance.DeleteBuild(m_currentBuild);

							if (m_currentListItemBuild)
							{
								m_currentListItemBuild.SetupAsOnline();
							}

							if (m_currentBuild.IsOnlineLocal() && m_currentListItemBuild)
							{
								m_currentListItemBuild.Kill();
							}

							MainMenu.Instance.RefreshBuildOnlineScrollList();
						}
						else
						{
							ConstantObj.Instance.DeleteBuild(m_currentBuild);
							MainMenu.Instance.RefreshBuildScrollList();

							if (m_currentListItemBuild)
							{
								m_currentListItemBuild.Kill();
							}
						}
					}
				}
			}
			else if (m_status == Status.DELETE_BUILD_FROM_DISPLAY)
			{
				if (ConstantObj.Instance && MainMenu.Instance)
				{
					if (m_currentBuild != null)
					{
						if (m_currentBuild.IsOnline() || m_currentBuild.IsOnlineLocal())
						{
							ConstantObj.Instance.DeleteBuild(m_currentBuild);
							// Online layouts return to the previous menu after a 4 second delay,
							// while local ones switch at once.
							MainMenu.Instance.ChangeMenuStatusDelay(MainMenu.Instance.GetPreviousMenuStatus(), 4f);
						}
						else
						{
							ConstantObj.Instance.DeleteBuild(m_currentBuild);
							MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
						}
					}
					else
					{
						MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
					}
				}
			}
			else if (m_status == Status.UPLOAD)
			{
				if (ConstantObj.Instance && MainMenu.Instance)
				{
					if (m_currentBuild != null)
					{
						// The upload is called without the build, which only decides whether the
						// upload happens.
						ConstantObj.Instance.UploadLayoutFile();
					}
					else
					{
						MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
					}
				}
			}
			else if (m_status == Status.DOWNLOAD)
			{
				if (ConstantObj.Instance && MainMenu.Instance)
				{
					if (m_currentBuild != null)
					{
						// An incompatible content version shows an error and skips the download,
						// but the panel still resets and hides.
						if (m_currentBuild.IsBuildVersionCompatible(ConstantObj.Instance.m_currentContentVersion))
						{
							MainMenu.Instance.LoadScreenshot(true);
							MainMenu.Instance.DownloadLayoutFromServer(ConstantObj.Instance.GetLayoutOnlineFolder(), ConstantObj.Instance.GetLayoutOnlineFilename());
						}
						else
						{
							if (Notification.Instance)
							{
								Notification.Instance.Show("You need to update this app to download the layout", Notification.NotificationStatus.ERROR, -1);
							}
						}
					}
					else
					{
						MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
					}
				}
			}

			// This runs after every yes, so a second yes without a new Show finds NONE and does
			// nothing.
			Reset();

			Hide(true);
		}
		else if (a_obj == m_btnCheckNo.gameObject)
		{
			Hide(true);
		}
	}

	/// <summary>
	/// With no layout, as for DELETE_PLAYER, the label keeps its original text.
	/// </summary>
	public void Show(Status a_status, Player a_player = null, Build a_build = null, ListItemPlayer a_currentListItemPlayer = null, ListItemBuild a_currentListItemBuild = null)
	{
		// The text is picked in two passes: by the build's storage kind, then overridden for
		// UPLOAD or DOWNLOAD. For example, a local build with DOWNLOAD ends as "Download layout
		// X?".
		if (a_build == null)
		{
			m_label.text = m_originalMsg;
		}
		else if (a_build.IsLocal())
		{
			m_label.text = "Delete layout: " + a_build.GetName() + "?";
		}
		else if (a_build.IsOnline() || a_build.IsOnlineLocal())
		{
			m_label.text = "Delete local copy of online layout: " + a_build.GetName() + "?";
		}

		m_status = a_status;
		
		if (a_build != null && m_status == Status.UPLOAD)
		{
			m_label.text = "Upload layout " + a_build.GetName() + "?";
		}
		else if (a_build != null && m_status == Status.DOWNLOAD)
		{
			m_label.text = "Download layout " + a_build.GetName() + "?";
		}

		m_currentPlayer = a_player;
		m_currentBuild = a_build;
		
		m_currentListItemPlayer = a_currentListItemPlayer;
		m_currentListItemBuild = a_currentListItemBuild;

		// This is re-enabled on every Show because an earlier offline UPLOAD or DOWNLOAD may have
		// hidden it.
		if (m_btnCheckYes)
		{
			m_btnCheckYes.gameObject.SetActive(true);
		}
		if (m_status == Status.UPLOAD || m_status == Status.DOWNLOAD)
		{
			if (ConstantObj.Instance && !ConstantObj.Instance.IsConnectedToInternet())
			{
				m_label.text = "An internet connection is needed to perform this action.";
				if (m_btnCheckYes)
				{
					m_btnCheckYes.gameObject.SetActive(false);
				}
			}
		}

		Show();
	}

	private void Reset()
	{
		m_status = Status.NONE;

		m_currentPlayer = null;
		m_currentBuild = null;

		m_currentListItemPlayer = null;
		m_currentListItemBuild = null;
	}
}
