using UnityEngine;

/// <summary>
/// An entry of a layouts' list, showing its layout's name; an online layout's entry shows its votes.
/// </summary>
public class ListItemBuild : MonoBehaviour
{
	public UILabel m_label;

	private Build m_build;

	public void Setup(Build a_build)
	{
		if (!m_label)
		{
			m_label = GetComponent<UILabel>();
		}

		m_build = a_build;

		if (m_build.IsOnline())
		{
			SetupAsOnline();
		}
		else
		{
			m_label.text = m_build.GetName();
		}
	}

	/// <summary>
	/// Shows the entry as an online layout, as after its local copy is deleted.
	/// </summary>
	public void SetupAsOnline()
	{
		m_label.text = m_build.GetName() + " (" + m_build.GetVotes() + " votes)";
	}

	public void Kill()
	{
		Destroy(gameObject);
	}
}
