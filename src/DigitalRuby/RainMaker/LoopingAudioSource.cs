/*
 * Wraps a looping AudioSource added to the given script's GameObject and fades its volume toward a
 * target rather than switching it abruptly. Play and Stop only set the target, so the owner must
 * call Update every frame for any fade or stop to happen.
 */
using UnityEngine;

namespace DigitalRuby.RainMaker
{
    public class LoopingAudioSource
    {
        public AudioSource AudioSource { get; private set; }

        public float TargetVolume { get; private set; }

        public LoopingAudioSource(MonoBehaviour script, AudioClip clip)
        {
            AudioSource = script.gameObject.AddComponent<AudioSource>();
            AudioSource.loop = true;
            AudioSource.clip = clip;
            AudioSource.playOnAwake = false;
            AudioSource.volume = 0.0f;
            AudioSource.Stop();
            TargetVolume = 0.2f;
        }

        public void Play(float targetVolume)
        {
            // A source that is already playing keeps its current volume and fades to the new
            // target.
            if (!AudioSource.isPlaying)
            {
                AudioSource.volume = 0.0f;
                AudioSource.Play();
            }
            TargetVolume = targetVolume;
        }

        public void Stop()
        {
            // Update fades out and stops the source once the volume is near zero.
            TargetVolume = 0.0f;
        }

        public void Update()
        {
            if (AudioSource.isPlaying)
            {
                // Each frame closes a deltaTime share of the gap: volume 0, target 0.2 and
                // deltaTime 0.02 give 0.004.
                float vol = Mathf.Lerp(AudioSource.volume, TargetVolume, Time.deltaTime);
                AudioSource.volume = vol;
                if (TargetVolume == 0.0f && vol < 0.001f)
                    AudioSource.Stop();
            }
        }
    }
}
