/*
 * Offers one purchase pack, chosen by m_packID, with buy and close buttons. Start registers the
 * panel with PurchaseController under its pack's field, then hides and deactivates it unless
 * m_startEnabled is set. SetPrice fills the price label.
 */
using UnityEngine;

public class PanelPurchase : PanelBase
{
	public PurchaseController.PackID m_packID;

	public UIButton m_btnPurchase;
	public UIButton m_btnClose;

	public UILabel m_labelPrice;
	
	/// <summary>
	/// Does not call base.Awake; it only fills m_panel from its own UIPanel when the field is
	/// unset.
	/// </summary>
	public override void Awake()
	{
		if (!m_panel && GetComponent<UIPanel>())
		{
			m_panel = GetComponent<UIPanel>();
		}
	}
	
	void Start()
	{
		if (m_btnPurchase)
		{
			UIEventListener.Get(m_btnPurchase.gameObject).onClick += OnClick;
		}
		if (m_btnClose)
		{
			UIEventListener.Get(m_btnClose.gameObject).onClick += OnClick;
		}

		if (PurchaseController.Instance)
		{
			if (m_packID == PurchaseController.PackID.PACK_1)
			{
				PurchaseController.Instance.m_panelPurchasePack1 = this;
			}
			else if (m_packID == PurchaseController.PackID.PACK_2)
			{
				PurchaseController.Instance.m_panelPurchasePack2 = this;
			}
			else if (m_packID == PurchaseController.PackID.PACK_3)
			{
				PurchaseController.Instance.m_panelPurchasePack3 = this;
			}
		}

		if (!m_startEnabled)
		{
			Hide(true);
		}
		gameObject.SetActive(m_startEnabled);
	}
	
	void OnClick(GameObject a_obj)
	{
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}

		if (a_obj == m_btnPurchase.gameObject)
		{
			if (StatsController.Instance && PurchaseController.Instance)
			{
				// Logs the attempt before the purchase call.
				StatsController.Instance.LogEventWithParameters("Purchase", new System.Collections.Generic.Dictionary<string, string>() { { "Attempt to Purchase", PurchaseController.Instance.GetPackIDName(m_packID) } });
			}
			if (PurchaseController.Instance )
			{
				PurchaseController.Instance.Purchase(m_packID);
			}
		}
		else if (a_obj == m_btnClose.gameObject)
		{
			Hide(true);
		}
	}

	public void SetPrice(string a_price)
	{
		if (m_labelPrice)
		{
			// Prefixes the price, so "0.99" becomes "only 0.99".
			m_labelPrice.text = "only " + a_price;
		}
	}
}
