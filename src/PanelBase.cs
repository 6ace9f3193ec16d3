using UnityEngine;

/// <summary>
/// Base of the menu panels: Show activates and shows the panel, Hide hides it.
/// </summary>
public class PanelBase : MonoBehaviour
{
	public UIPanel m_panel;

	public bool m_startEnabled = true;

	/// <summary>
	/// Takes the UIPanel of this object when none is assigned; a panel not enabled at start is hidden.
	/// </summary>
	public virtual void Awake()
	{
		if (!m_panel)
		{
			m_panel = GetComponent<UIPanel>();
		}

		if (!m_startEnabled)
		{
			Hide(true);
		}
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);

		if (m_panel)
		{
			m_panel.enabled = true;
		}
	}

	/// <summary>
	/// Hides the panel and, with a_deactivate, deactivates its object.
	/// </summary>
	public void Hide(bool a_deactivate)
	{
		if (m_panel)
		{
			m_panel.enabled = false;
		}

		if (a_deactivate)
		{
			gameObject.SetActive(false);
		}
	}
}
