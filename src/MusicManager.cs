/*
 * A persistent singleton holding the music AudioSource and its mute state. The saved preference
 * means "music on", so Start inverts it into m_Muted, and ToggleMusic inverts it back when saving.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
	public static MusicManager Instance { get; private set; }

	
	private bool m_Muted;
	private AudioSource m_audioSource;
	
    void Start()
    {
		if (Instance != null && Instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			Instance = this; 
			m_audioSource = GetComponent<AudioSource>();
			m_Muted = !PlayerPrefsManager.getMusicToggle();
			m_audioSource.mute = m_Muted;
			DontDestroyOnLoad(this.gameObject);
		}
    }
	
	public void ToggleMusic()
	{
		m_Muted = !m_Muted;
		m_audioSource.mute = m_Muted;
		PlayerPrefsManager.setMusicToggle(!m_Muted);
	}

	public bool IsMuted()
	{
		return m_Muted;
	}
}
