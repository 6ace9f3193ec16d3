/// <summary>
/// A layout: a local one of the current player (LOCAL), one on the layout server (ONLINE) or a
/// downloaded copy of one (ONLINE_LOCAL).
/// </summary>
public class Build
{
	public enum BuildStatus
	{
		LOCAL,
		ONLINE,
		ONLINE_LOCAL
	}

	private BuildStatus m_status;
	private string m_name = string.Empty;
	private int m_id = 0;
	private int m_onlineID = 0;
	private string m_ownerID = string.Empty;
	private string m_fileLocation = string.Empty;
	private int m_votes = 0;
	private float m_version = 0f;

	public Build(BuildStatus a_status = BuildStatus.LOCAL)
	{
		m_status = a_status;
	}

	public bool IsLocal()
	{
		return m_status == BuildStatus.LOCAL;
	}

	public bool IsOnline()
	{
		return m_status == BuildStatus.ONLINE;
	}

	public bool IsOnlineLocal()
	{
		return m_status == BuildStatus.ONLINE_LOCAL;
	}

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

	public int GetOnlineID()
	{
		return m_onlineID;
	}

	public void SetOnlineID(int a_onlineID)
	{
		m_onlineID = a_onlineID;
	}

	public string GetOwnerID()
	{
		return m_ownerID;
	}

	public string GetFileLocation()
	{
		return m_fileLocation;
	}

	public int GetVotes()
	{
		return m_votes;
	}

	public float GetVersion()
	{
		return m_version;
	}

	/// <summary>
	/// What the layout server tells of an online layout.
	/// </summary>
	public void SetOnlineInfo(string a_ownerID, string a_fileLocation, int a_votes, float a_version)
	{
		m_ownerID = a_ownerID;
		m_fileLocation = a_fileLocation;
		m_votes = a_votes;
		m_version = a_version;
	}

	/// <summary>
	/// A layout is compatible when its content version is not newer than the app's.
	/// </summary>
	public bool IsBuildVersionCompatible(float a_appContentVersion)
	{
		return m_version <= a_appContentVersion;
	}
}
