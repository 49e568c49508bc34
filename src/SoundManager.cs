using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds through AudioSources on one object kept across scenes. Effects and
/// effect loops play only while the sound option is on; the two music tracks only while the
/// music option is on. Clips load from Resources/Sound by field name.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager instance;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
            }
            return instance;
        }
    }

    public AudioClip fx_dooropen;
    public AudioClip fx_levelup;
    public AudioClip fx_lose;
    public AudioClip fx_moneyout;
    public AudioClip fx_number;
    public AudioClip fx_openbox;
    public AudioClip fx_reload_2;
    public AudioClip fx_win;
    public AudioClip fx_xp;
    public AudioClip m_startmenu;
    public AudioClip m_ingame;

    // One-shot effects share one source; every loop (music included) has its own.
    private AudioSource fxSource;
    private List<AudioSource> loopSources = new List<AudioSource>();

    void Awake()
    {
        fx_dooropen = Load("fx_dooropen");
        fx_levelup = Load("fx_levelup");
        fx_lose = Load("fx_lose");
        fx_moneyout = Load("fx_moneyout");
        fx_number = Load("fx_number");
        fx_openbox = Load("fx_openbox");
        fx_reload_2 = Load("fx_reload_2");
        fx_win = Load("fx_win");
        fx_xp = Load("fx_xp");
        m_startmenu = Load("m_startmenu");
        m_ingame = Load("m_ingame");
        fxSource = gameObject.AddComponent<AudioSource>();
    }

    private static AudioClip Load(string name)
    {
        return Resources.Load<AudioClip>("Sound/" + name);
    }

    public void PlayOneShot(AudioClip clip)
    {
        if (!GameContextModel.Instance.sound_option)
        {
            return;
        }
        fxSource.PlayOneShot(clip);
    }

    /// <summary>
    /// A clip named in the data (a weapon's fx).
    /// </summary>
    public void PlayOneShot(string clip)
    {
        PlayOneShot(Load(clip));
    }

    public void PlayLoop(AudioClip clip)
    {
        if (!GameContextModel.Instance.sound_option)
        {
            return;
        }
        StartLoop(clip);
    }

    public void StopLoop(AudioClip clip)
    {
        foreach (AudioSource source in loopSources)
        {
            if (source.clip == clip)
            {
                source.Stop();
            }
        }
    }

    public void PlayStartMenu()
    {
        PlayMusic(m_startmenu);
    }

    public void PlayInGame()
    {
        PlayMusic(m_ingame);
    }

    public void StopAll()
    {
        fxSource.Stop();
        foreach (AudioSource source in loopSources)
        {
            source.Stop();
        }
    }

    private void PlayMusic(AudioClip clip)
    {
        if (!GameContextModel.Instance.music_option)
        {
            return;
        }
        StopLoop(m_startmenu);
        StopLoop(m_ingame);
        StartLoop(clip);
    }

    private void StartLoop(AudioClip clip)
    {
        AudioSource source = loopSources.Find(e => e.clip == clip);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = true;
            loopSources.Add(source);
        }
        if (!source.isPlaying)
        {
            source.Play();
        }
    }
}
