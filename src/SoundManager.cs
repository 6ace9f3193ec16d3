/*
 * Stores the music and sound effects volumes as invariant-culture strings in PlayerPrefs, 1 when
 * unset, and applies both to their AudioSources on Awake and after each change. The first instance
 * is kept across scene loads; any later one destroys its own object at once.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Keeps the music and sound effects volumes in PlayerPrefs and applies them to its audio sources.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public AudioSource m_musicSource;
	public AudioSource m_soundFXSource;

	//singleton
	public static SoundManager Instance { get; private set; }

	void Awake()
	{
		if (Instance)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		ApplyVolumes();
	}

	public float GetMusicVolume()
	{
		return GetVolume("MusicVolume");
	}

	public float GetSoundFXVolume()
	{
		return GetVolume("SoundFXVolume");
	}

	public void SetMusicValue(float a_volume)
	{
		SetVolume("MusicVolume", a_volume);
	}

	public void SetSoundFXValue(float a_volume)
	{
		SetVolume("SoundFXVolume", a_volume);
	}

	public void PlayButtonSound()
	{
		if (m_soundFXSource)
		{
			m_soundFXSource.Play();
		}
	}

	private float GetVolume(string a_key)
	{
		// A missing key gives "1", so 1; a stored "0.5" gives 0.5.
		return float.Parse(PlayerPrefs.GetString(a_key, "1"), CultureInfo.InvariantCulture);
	}

	private void SetVolume(string a_key, float a_volume)
	{
		// Invariant culture writes "0.5" under any locale, so GetVolume parses it back.
		PlayerPrefs.SetString(a_key, a_volume.ToString(CultureInfo.InvariantCulture));
		ApplyVolumes();
	}

	private void ApplyVolumes()
	{
		if (m_musicSource)
		{
			m_musicSource.volume = GetMusicVolume();
		}

		if (m_soundFXSource)
		{
			m_soundFXSource.volume = GetSoundFXVolume();
		}
	}
}
