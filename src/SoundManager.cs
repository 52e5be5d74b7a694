/*
 * Static front for an IceSoundManager on the same object, driving two channels named music and
 * sound. Awake captures the manager that every static call depends on, and each call does nothing
 * while it is null. On the first Awake, volumes are 1 or 0 from the facade's music flag; later
 * Awakes restore the volumes stored in LocalDB. Setting a volume also stores it in LocalDB and
 * resumes or pauses that channel.
 */
using UnityEngine;

[RequireComponent(typeof(IceSoundManager))]
public class SoundManager : MonoBehaviour
{
    static private IceSoundManager manager;
    /// <summary>
    /// Set by both pauseMusic overloads and cleared by ResumeMusic; read by the delayed re-pause.
    /// </summary>
    static private bool paused = false;

    private static bool firstPause=true;

	static private bool hasInit=false;
    public void Awake()
    {
        manager = GetComponent<IceSoundManager>();
        manager.SetChannelSoundOff("music", false);
        manager.SetChannelSoundOff("sound", false);
		
		if (!hasInit) {
			if (TaltetixFacade.Instance.IsMusicOn())
            {
                SetMusicVolume(1);
                SetSoundVolume(1);
            }
            else
            {
                SetMusicVolume(0);
                SetSoundVolume(0);
            }
			// 首次加载音频大小
            hasInit = true;
		}else{
			// 不是首次加载音频大小
			SetMusicVolume(LocalDB.musicVolume);
            SetSoundVolume(LocalDB.soundVolume);
		}
        // Disabled after setup because the component needs no per-frame work.
        enabled = false;
    }

    static public void SetMusicVolume(float volume)
    {
        if (manager != null)
        {
            LocalDB.updateMusicVolume(volume);
            manager.SetChannelVolume("music", volume);
            // A volume approximately equal to zero counts as off and pauses the channel instead of
            // resuming it.
            if (volume > 0 && !Mathf.Approximately(volume, 0))
            {
                manager.ResumeAll("music", volume);
            }
            else
            {
                manager.PauseAll("music");
            }
        }
    }

    static public void SetSoundVolume(float volume)
    {
        if (manager != null)
        {
            LocalDB.updateSoundVolume(volume);
            manager.SetChannelVolume("sound", volume);
            if (volume > 0 && !Mathf.Approximately(volume, 0))
            {
                manager.ResumeAll("sound", volume);
            }
            else
            {
                manager.PauseAll("sound");
            }
        }
    }

    static public void ResumeMusic()
    {
        if (manager != null)
        {
            paused = false;
            manager.ResumeAll("music", LocalDB.musicVolume);
        }
    }

    static public void PlaySound(int name, float volume = -1, bool loop = false,float delayTime=0)
    {
        if (manager != null)
        {
            // A negative volume, the default, means the stored sound volume is used.
            if (volume < 0)
            {
                volume = LocalDB.soundVolume;
            }
            manager.Play("sound", name, loop, volume, 1, AudioRolloffMode.Linear,delayTime);
        }
    }

    static public void StopSound(int name)
    {
        if (manager != null)
        {
            manager.Stop("sound", name);
        }
    }

    static public void PlayMusic(int name, float volume = -1)
    {
        if (manager != null)
        {
            if (volume < 0)
            {
                volume = LocalDB.musicVolume;
            }
            // Music is always played looping.
            manager.Play("music", name, true, volume, 1, AudioRolloffMode.Linear);
        }
    }

    static public void pauseMusic()
    {
        if (manager != null)
        {
            paused = true;
            manager.PauseAll("music");
        }
    }
    /// <summary>
    /// Pauses one music track. Only on the first call, a timer pauses it again after 0.5 s if
    /// ResumeMusic has not cleared paused in the meantime.
    /// </summary>
    static public void pauseMusic(int name)
    {
        if (manager != null)
        {
            paused = true;
            manager.Pause("music", name);
            if (firstPause)
            {
                firstPause = false;
                IceTimer.Start(0.5f, 1, null, () => { if (paused)manager.Pause("music", name); });
            }
            

        }
    }

}
