using UnityEngine;

/// <summary>
/// An entry of the players' list, showing its player's name.
/// </summary>
public class ListItemPlayer : MonoBehaviour
{
	public UILabel m_label;

	private Player m_player;

	public void Setup(Player a_player)
	{
		if (!m_label)
		{
			m_label = GetComponent<UILabel>();
		}

		m_player = a_player;
		m_label.text = m_player.GetName();
	}

	public void Kill()
	{
		Destroy(gameObject);
	}
}
