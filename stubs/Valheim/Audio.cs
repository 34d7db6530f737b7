// Stand-in for the game's music: MusicMan, the singleton that plays the environment's music on
// its music source (the environment's music is queued, then started in place of the current
// music, every frame), and MusicLocation, a location's own music, heard within its radius.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MusicMan : MonoBehaviour
{
    [System.Serializable]
    public class NamedMusic
    {
        public string m_name = "";
    }

    public static MusicMan instance;
    public AudioSource m_musicSource;
    public List<NamedMusic> m_music = new List<NamedMusic>();
    public NamedMusic m_currentMusic;
    public NamedMusic m_queuedMusic;
    /// <summary>Stand-in only: the music of the player's surroundings (the game's pick by biome, weather and time of day).</summary>
    public string m_environmentMusic = "";

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private void Update()
    {
        HandleEnvironmentMusic();
        UpdateCurrentMusic(Time.deltaTime);
    }

    /// <summary>Queues the environment's music unless it is playing or queued; returns whether it did.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool HandleEnvironmentMusic()
    {
        NamedMusic music = m_music.Find(m => m.m_name == m_environmentMusic);
        if (music == null || music == m_currentMusic || music == m_queuedMusic) return false;
        m_queuedMusic = music;
        return true;
    }

    /// <summary>Starts the queued music in place of the current music.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCurrentMusic(float dt)
    {
        if (m_queuedMusic == null) return;
        m_currentMusic = m_queuedMusic;
        m_queuedMusic = null;
        m_musicSource.Play();
    }

    public void StopMusic()
    {
        m_currentMusic = null;
        m_musicSource.Stop();
    }
}

public class MusicLocation : MonoBehaviour
{
    public AudioSource m_audioSource;
    public float m_radius = 10f;
    /// <summary>How loud the location's music plays, 0 to 1.</summary>
    public float volume = 1f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
    }

    /// <summary>Plays the location's music while the local player is within its radius.</summary>
    private void Update()
    {
        bool inside = Player.m_localPlayer != null &&
            Vector3.Distance(transform.position, Player.m_localPlayer.transform.position) <= m_radius;
        if (inside && !m_audioSource.isPlaying) m_audioSource.Play();
        else if (!inside && m_audioSource.isPlaying) m_audioSource.Stop();
    }
}
