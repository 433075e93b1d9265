/*
 * Plays one background track at a time through the AudioSource on the same object, and switches
 * only when asked for a different track. Menu loops, Heart plays once and None stops playback.
 */
using UnityEngine;
using Utils;

namespace Game
{
    public class MusicManager : Singleton<MusicManager>
    {
        public enum Track
        {
            None = 0,
            Menu = 1,
            Heart = 2,
        }

        /// <summary>
        /// Starts as None, its default 0, so a first request for None does nothing.
        /// </summary>
        Track _current;
        AudioSource _audioSource;
        public AudioClip menuClip;
        public AudioClip heartClip;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        public void ChangeTrack(Track track)
        {
            // Asking for the current track is ignored, so the clip doesn't restart; with no
            // AudioSource, _current stays unchanged.
            if (track == _current || _audioSource == null)
            {
                return;
            }

            _current = track;

            // Looping is cleared first so that only Menu, which sets it back, loops.
            _audioSource.loop = false;

            switch (_current)
            {
                case Track.None:
                    {
                        _audioSource.Stop();
                        break;
                    }

                case Track.Menu:
                    {
                        _audioSource.clip = menuClip;
                        _audioSource.loop = true;
                        _audioSource.Play();
                        break;
                    }

                case Track.Heart:
                    {
                        _audioSource.clip = heartClip;
                        _audioSource.Play();
                        break;
                    }
            }
        }
    }
}
