using System.Collections.Generic;
using UnityEngine;
using YouYou;

/// <summary>
/// 音频。Background music loops on one AudioSource, UI sounds play on another, and each
/// game sound has its own AudioSource so a looping one can be stopped by name. Clips load from
/// Resources/Audio/Bgm/ and Resources/Audio/Effect/. MusicSwitch mutes the music (checked every
/// frame, so the settings toggle acts at once); SoundSwitch off plays no sounds.
/// </summary>
public class AudioController : SingletonObject<AudioController>
{
    private AudioSource bgm;
    private AudioSource effect;
    private readonly Dictionary<string, AudioSource> gameEffects = new Dictionary<string, AudioSource>();

    protected override void Spawn()
    {
        bgm = gameObject.AddComponent<AudioSource>();
        bgm.loop = true;
        effect = gameObject.AddComponent<AudioSource>();
    }

    private void Update()
    {
        bgm.mute = !PlayerPrefsManager.MusicSwitch;
    }

    public void PlayBgm(BGMType type)
    {
        bgm.clip = Resources.Load<AudioClip>("Audio/Bgm/" + type);
        bgm.mute = !PlayerPrefsManager.MusicSwitch;
        bgm.Play();
    }

    //界面音效
    public void PlayEffect(string name)
    {
        if (!PlayerPrefsManager.SoundSwitch) return;
        effect.clip = Resources.Load<AudioClip>("Audio/Effect/" + name);
        effect.Play();
    }

    //游戏音效
    public void PlayGameEffect(string name, bool loop = false, float volume = 1)
    {
        if (!PlayerPrefsManager.SoundSwitch) return;
        AudioSource source;
        if (!gameEffects.TryGetValue(name, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Audio/Effect/" + name);
            gameEffects.Add(name, source);
        }
        source.loop = loop;
        source.volume = volume;
        source.Play();
    }

    public void StopGameEffect(string name)
    {
        AudioSource source;
        if (gameEffects.TryGetValue(name, out source))
        {
            source.Stop();
        }
    }

    //矿工身上的音效（挖矿）
    public void PlayMiner(GameObject go, string name, bool loop, float volume)
    {
        if (!PlayerPrefsManager.SoundSwitch) return;
        AudioSource source = go.GetComponent<AudioSource>();
        if (source == null)
        {
            source = go.AddComponent<AudioSource>();
        }
        source.clip = Resources.Load<AudioClip>("Audio/Effect/" + name);
        source.loop = loop;
        source.volume = volume;
        source.Play();
    }
}
