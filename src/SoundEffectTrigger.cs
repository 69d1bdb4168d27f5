/*
 * Plays an FMOD event in one of two ways: as a one-shot through AudioManager, or, when
 * hasEndParameter is set, as a held instance. StopSoundEffect ends a held instance by setting its
 * "End" parameter (impact) or by stopping it with fade-out. audioPlaying keeps at most one held
 * instance per component, so repeated starts do nothing until a stop. Both calls do nothing while
 * AudioManager disallows FMOD calls or when no event is set.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundEffectTrigger : MonoBehaviour
{
    [SerializeField]
    bool impact = true;
    [SerializeField]
    bool hasEndParameter = true;
    [SerializeField, EventRef]
    string soundEffect;

    EventInstance audioEvent;
    bool audioPlaying = false;

    public void StartSoundEffect()
    {
        if (AudioManager.Instance.allowFMODCalls)
        {           
            if (soundEffect != "")
            {
                if (!hasEndParameter)
                {
                    AudioManager.Instance.PlaySoundEffect(soundEffect);
                }
                else
                {
                    if (!audioPlaying)
                    {
                        audioEvent = RuntimeManager.CreateInstance(soundEffect);
                        audioEvent.start();
                        audioPlaying = true;
                    }                    
                }               
            }
        }
    }

    public void StopSoundEffect()
    {
        if (AudioManager.Instance.allowFMODCalls)
        {
            // One-shots never set audioPlaying, so stopping them does nothing here.
            if (soundEffect != "" && audioPlaying)
            {
                if (impact)
                {
                    audioEvent.setParameterByName("End", 1);
                }
                else
                {
                    audioEvent.stop(STOP_MODE.ALLOWFADEOUT);
                }
                audioPlaying = false;
                // Releasing frees the instance only once it has stopped, so an impact event keeps
                // playing out its ending after this.
                audioEvent.release();
            }
        }
    }
}
