using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a message on its label, coloured by its status, and hides it after its duration.
/// </summary>
public class Notification : PanelBase
{
	public enum NotificationStatus
	{
		SUCCESS,
		ERROR
	}

	public UILabel m_label;

	public float m_defaultDuration = 3f;

	// NGUI colour markup put before the text of each status.
	public string m_colorSuccess = "[00FF00]";
	public string m_colorError = "[FF0000]";

	private int m_showCount = 0;

	//singleton
	public static Notification Instance { get; set; }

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

	/// <summary>
	/// A duration of -1 means m_defaultDuration.
	/// </summary>
	public void Show(string a_text, NotificationStatus a_status, float a_duration = -1)
	{
		if (m_label)
		{
			m_label.text = (a_status == NotificationStatus.SUCCESS ? m_colorSuccess : m_colorError) + a_text + "[-]";
		}

		Show();

		m_showCount++;
		StartCoroutine(ProcessHide(m_showCount, a_duration < 0 ? m_defaultDuration : a_duration));
	}

	IEnumerator ProcessHide(int a_showCount, float a_duration)
	{
		yield return new WaitForSeconds(a_duration);

		// A later message keeps the panel for its own duration.
		if (a_showCount == m_showCount)
		{
			Hide(true);
		}
	}
}
