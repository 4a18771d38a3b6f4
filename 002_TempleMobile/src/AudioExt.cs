using System.Collections;
using UnityEngine;

namespace Temple
{
    public static class AudioExt
    {
        /// <summary>
        /// A coroutine that moves the source's volume to volume over duration seconds (at once when 0).
        /// </summary>
        public static IEnumerator FadeVolume(float volume, float duration, AudioSource source)
        {
            float start = source.volume;
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                source.volume = Mathf.Lerp(start, volume, time / duration);
                yield return null;
            }
            source.volume = volume;
        }
    }
}
