/*
 * Declares a panel that only adds a label reference to PanelBase.
 */
using UnityEngine;

public class PanelSaving : PanelBase
{
	public UILabel m_label;
}
