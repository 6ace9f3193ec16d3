using UnityEngine;

/// <summary>
/// An object that can be placed in a layout, with its display name and its list item id.
/// </summary>
public class ObjectBase : MonoBehaviour
{
	public string m_name = string.Empty;
	public int m_id = 0;
}
