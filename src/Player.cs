/// <summary>
/// A local player: its name and its index among the stored players.
/// </summary>
public class Player
{
	private string m_name = string.Empty;
	private int m_id = 0;

	public string GetName()
	{
		return m_name;
	}

	public void SetName(string a_name)
	{
		m_name = a_name;
	}

	public int GetID()
	{
		return m_id;
	}

	public void SetID(int a_id)
	{
		m_id = a_id;
	}
}
