/*
 * Static front end for background music on SoundKit. It remembers the last requested clip, so
 * asking for the same clip again fades the current track in instead of restarting it. A null clip
 * clears that memory and fades out whatever is playing.
 */
using UnityEngine;

public class BGM
{
    static AudioClip currentClip;

    public static bool HasMusic
    {
        get { return currentClip != null; }
    }

    public static void Play(AudioClip clip, bool fadeIn = true, float fadeInDuration = 2, float fadeOutDuration = 2)
    {
        if (clip != null)
        {
            if (currentClip != clip)
            {
                currentClip = clip;
                SoundKit.instance.playBackgroundMusic(clip, loop: true, oneShotIntro: true, fadeIn: fadeIn, fadeInDuration: fadeInDuration, fadeOutDuration: fadeOutDuration);
            }
            else
            {
                FadeIn(fadeInDuration);
            }
        }
        else
        {
            currentClip = null;
            // Only calls into the playing sound when one exists.
            if (SoundKit.instance.backgroundSound != null)
            {
                FadeOut(fadeOutDuration);
            }
        }
    }

    public static void FadeOut(float duration, bool killOnComplete = false)
    {
        if(killOnComplete)
        {
            // Forgetting the clip lets a later Play with the same clip start it again, rather than
            // only fading it in.
            currentClip = null;
        }

        if (SoundKit.instance.backgroundSound != null)
        {
            SoundKit.instance.backgroundSound.fadeOut(duration, killOnComplete);
        }
    }

    public static void FadeIn(float duration)
    {
        if (SoundKit.instance.backgroundSound != null)
        {
            SoundKit.instance.backgroundSound.fadeIn(duration);
        }
    }
}
