using UnityEngine;
using System;

/// <summary>
/// Sells the content packs through the app store and keeps what is unlocked in EncryptedPlayerPrefs.
/// </summary>
public class PurchaseController : MonoBehaviour
{
	public enum PackID
	{
		PACK_1,
		PACK_2,
		PACK_3
	}

	// Each PanelPurchase registers itself here at its Start.
	public PanelPurchase m_panelPurchasePack1;
	public PanelPurchase m_panelPurchasePack2;
	public PanelPurchase m_panelPurchasePack3;

	//singleton
	public static PurchaseController Instance { get; private set; }

	void Awake()
	{
		if (Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The pack's name, which is also its product id in the store.
	/// </summary>
	public string GetPackIDName(PackID a_packID)
	{
		return a_packID.ToString();
	}

	/// <summary>
	/// Asks the store for the pack: an unpaid purchase is told to the player, a paid one unlocks the
	/// pack and hides its panel.
	/// </summary>
	public void Purchase(PackID a_packID)
	{
		if (!AppStore.Purchase(GetPackIDName(a_packID)))
		{
			if (Notification.Instance)
			{
				Notification.Instance.Show("The purchase of " + GetPackIDName(a_packID) + " was not completed", Notification.NotificationStatus.ERROR);
			}
			return;
		}

		UnlockPack(a_packID);

		PanelPurchase panel = a_packID == PackID.PACK_1 ? m_panelPurchasePack1 : (a_packID == PackID.PACK_2 ? m_panelPurchasePack2 : m_panelPurchasePack3);
		if (panel)
		{
			panel.Hide(true);
		}
	}

	/// <summary>
	/// Unlocks every pack that the store says is owned.
	/// </summary>
	public void RestorePurchases()
	{
		foreach (string product in AppStore.GetOwnedProducts())
		{
			PackID packID;
			if (Enum.TryParse(product, out packID))
			{
				UnlockPack(packID);
			}
		}
	}

	public void UnlockListItemObject(int a_id)
	{
		EncryptedPlayerPrefs.SetInt("ListItemObject" + a_id, 1);
	}

	private void UnlockPack(PackID a_packID)
	{
		EncryptedPlayerPrefs.SetInt("Pack" + GetPackIDName(a_packID), 1);

		if (Notification.Instance)
		{
			Notification.Instance.Show(GetPackIDName(a_packID) + " unlocked!", Notification.NotificationStatus.SUCCESS);
		}
	}
}
