/*
 * Starts the wrapped AudioSource and stops it through a one-shot timer.
 */
using UnityEngine;

public class LoopAudioSource
{
    public AudioSource source;

    public void Play(float time)
    {
        source.Play();
        BaseClass<TimerManager>.Ins.SetOnceTimer((int)time, () => {
            source.Stop();
        });
    }
}
