/*
 * Asks the player to rate the app once enough games have been played. Each Show counts one game in
 * EncryptedPlayerPrefs and opens the panel only when the app is unrated and the count exceeds
 * m_gamesPlayedToShow. Yes opens the platform's URL and, after a second, unlocks m_prefabToUnlock.
 * No marks the app as rated without a reward.
 */
using UnityEngine;
using System.Collections;

public class PanelRateApp : PanelBase
{
	public string m_urlAndroid = string.Empty;
	public string m_urlIOS = string.Empty;

	public UIButton m_btnCheckYes;
	public UIButton m_btnCheckNo;

	public UILabel m_label;

	public ObjectBase m_prefabToUnlock;

	/// <summary>
	/// The check is strictly greater-than, so with 3 the panel can first open on the fourth Show.
	/// </summary>
	public int m_gamesPlayedToShow = 3;

	//singleton
	public static PanelRateApp Instance { get; set; }
	
	public override void Awake()
	{
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		else
		{
			Instance = this;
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

		if (StatsController.Instance)
		{
			StatsController.Instance.LogEventWithParameters("Rate Our App", new System.Collections.Generic.Dictionary<string, string>() { { "OnClick", a_obj.name} });
		}

		if (a_obj == m_btnCheckYes.gameObject)
		{
			StartCoroutine(ProcessReward());
			// IPhonePlayer selects m_urlIOS; every other platform uses m_urlAndroid.
			Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? m_urlIOS : m_urlAndroid);
		}
		else if (a_obj == m_btnCheckNo.gameObject)
		{
			SetRateOurApp(true);

			Hide(true);
		}
	}

	IEnumerator ProcessReward()
	{
		SetRateOurApp(true);
		// The rated flag is saved before the wait, so the prompt stays off even if the reward step
		// never runs.
		yield return new WaitForSeconds(1);

		if (m_prefabToUnlock)
		{
			if (Notification.Instance)
			{
				Notification.Instance.Show(m_prefabToUnlock.m_name + " unlocked!", Notification.NotificationStatus.SUCCESS);
			}
			if (PurchaseController.Instance)
			{
				PurchaseController.Instance.UnlockListItemObject(m_prefabToUnlock.m_id);
			}
		}

		Hide(true);
	}

	public override void Show()
	{
		// The count rises on every call, even after the app has been rated.
		IncNumOfGamesPlayed();
		if (HasBeenRated())
		{
			return;
		}
		if (!PlayedEnoughGamesForRating())
		{
			return;
		}

		base.Show();
	}

	public void SetRateOurApp(bool a_rated)
	{
		if (a_rated)
		{
			EncryptedPlayerPrefs.SetInt("RateOurApp", 1);
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("RateOurApp", 0);
		}
	}

	private void IncNumOfGamesPlayed()
	{
		SetNumOfGamesPlayed(GetNumOfGamesPlayed() + 1);
	}

	private void SetNumOfGamesPlayed(int a_games)
	{
		EncryptedPlayerPrefs.SetInt("RateOurAppNumOfGamesPlayed", a_games);
	}

	private int GetNumOfGamesPlayed()
	{
		return EncryptedPlayerPrefs.GetInt("RateOurAppNumOfGamesPlayed", 0);
	}

	private bool PlayedEnoughGamesForRating()
	{
		if (GetNumOfGamesPlayed() > m_gamesPlayedToShow)
		{
			return true;
		}

		return false;
	}

	public bool HasBeenRated()
	{
		if (EncryptedPlayerPrefs.GetInt("RateOurApp", 0) == 1)
		{
			return true;
		}

		return false;
	}
}
