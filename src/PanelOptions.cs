/*
 * Lets the player set music and sound effect volume with sliders, and restore purchases. Start
 * loads the current volumes into the sliders and hooks press events. OnPress records whether each
 * slider or its button is held, and LateUpdate sends the slider value to SoundManager every frame
 * while it is held.
 */
using UnityEngine;

public class PanelOptions : PanelBase
{
	public UIButton m_sliderMusicBtn;
	/// <summary>
	/// True from press to release of the music slider or its button; LateUpdate reads it.
	/// </summary>
	private bool m_sliderMusicBtnPressed = false;
	public UISlider m_sliderMusic;

	public UIButton m_sliderSoundFXBtn;
	private bool m_sliderSoundFXBtnPressed = false;
	public UISlider m_sliderSoundFX;

	public UIButton m_restorePurchases;
	
	void Start()
	{
		if (SoundManager.Instance)
		{
			if (m_sliderMusic)
			{
				m_sliderMusic.value = SoundManager.Instance.GetMusicVolume();
			}
			if (m_sliderSoundFX)
			{
				m_sliderSoundFX.value = SoundManager.Instance.GetSoundFXVolume();
			}
		}

		if (m_sliderMusic)
		{
			UIEventListener.Get(m_sliderMusic.gameObject).onPress += OnPress;
		}
		if (m_sliderMusicBtn)
		{
			UIEventListener.Get(m_sliderMusicBtn.gameObject).onPress += OnPress;
		}

		if (m_sliderSoundFX)
		{
			UIEventListener.Get(m_sliderSoundFX.gameObject).onPress += OnPress;
		}
		if (m_sliderSoundFXBtn)
		{
			UIEventListener.Get(m_sliderSoundFXBtn.gameObject).onPress += OnPress;
		}

		if (m_restorePurchases)
		{
			UIEventListener.Get(m_restorePurchases.gameObject).onClick += OnClick;
		}
	}
	
	void OnClick(GameObject a_obj)
	{
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}

		if (StatsController.Instance)
		{
			// Logs the clicked object's name under "Main Menu".
			StatsController.Instance.LogEventWithParameters("Main Menu", new System.Collections.Generic.Dictionary<string, string>() { { "OnClick", a_obj.name} });
		}

		if (a_obj == m_restorePurchases.gameObject)
		{
			if (PurchaseController.Instance)
			{
				PurchaseController.Instance.RestorePurchases();
			}
		}
	}

	private void OnPress(GameObject a_obj, bool a_pressing)
	{
		if (m_sliderMusic && a_obj == m_sliderMusic.gameObject)
		{
			// A slider and its button share one flag, so pressing either one starts volume
			// updates.
			m_sliderMusicBtnPressed = a_pressing;
		}
		else if (m_sliderMusicBtn && a_obj == m_sliderMusicBtn.gameObject)
		{
			m_sliderMusicBtnPressed = a_pressing;
		}
		else if (m_sliderSoundFX && a_obj == m_sliderSoundFX.gameObject)
		{
			m_sliderSoundFXBtnPressed = a_pressing;
		}
		else if (m_sliderSoundFXBtn && a_obj == m_sliderSoundFXBtn.gameObject)
		{
			m_sliderSoundFXBtnPressed = a_pressing;
		}
	}

	void LateUpdate()
	{
		// Values reach SoundManager only while a press flag is set, once per frame.
		if (SoundManager.Instance)
		{
			if (m_sliderMusicBtnPressed)
			{
				SoundManager.Instance.SetMusicValue(m_sliderMusic.value);
			}
			if (m_sliderSoundFXBtnPressed)
			{
				SoundManager.Instance.SetSoundFXValue(m_sliderSoundFX.value);
			}
		}
	}
}
