/*
 * Base for the park's vehicles. It wraps an AudioTTS component for spoken introductions and
 * registers every instance that has one in the static cars list. This lets one vehicle stop the
 * playback of all the others before it starts its own. Subclasses call StopLastPlayingTTS and then
 * PlayTTS. isPlaying reads the sibling AudioSource, which is fetched on first use.
 */
using UnityEngine;
using static Teleport;
using Baidu.VR.Zion;
using System.Collections.Generic;
using Baidu.VR.Zion.Global;
using Baidu.VR;
using Baidu.VR.Zion.Internal.ILRuntimeAddition;

namespace Hotfix.Standard.BigWorld.Apollo
{
    public class ApolloBase : XRBehaviour
    {
        protected AudioTTS tts;
        protected AudioSource audio;

        protected bool isPlaying
        {
            get
            {
                // The lookup is retried on every read until an AudioSource is found. Without one,
                // isPlaying reports false, so PlayTTS may still start and StopTTS does nothing.
                if (audio == null)
                {
                    audio = BaseMono.GetComponent<AudioSource>();
                }

                return audio != null && audio.isPlaying;
            }
        }

        /// <summary>
        /// Instances whose objects have been destroyed are removed from this static list when it
        /// is iterated.
        /// </summary>
        public readonly static List<ApolloBase> cars = new List<ApolloBase>();

        public override void Awake()
        {
            base.Awake();

            tts = BaseMono.GetComponent<AudioTTS>();
            if(tts != null)
            {
                // Only vehicles with a TTS component are listed, so the list holds just the
                // vehicles that StopLastPlayingTTS can silence.
                cars.Add(this);
            }
        }
        public void PlayTTS()
        {
            if(!isPlaying && tts != null)
            {
                Debug.Log("[ApolloPark] 播放无人车介绍 TTS");
                tts.Play();
            }
        }

        public void StopTTS()
        {
            if(isPlaying && tts != null)
            {
                tts.Stop();
            }
        }

        public void StopLastPlayingTTS()
        {
            // Walking backwards lets RemoveAt drop entries whose BaseMono is gone without skipping
            // the next element. The calling instance is in the list too, so it is stopped as well
            // if it is playing.
            for(int i = cars.Count - 1; i >= 0; --i)
            {
                if(cars[i].BaseMono == null)
                {
                    cars.RemoveAt(i);
                    continue;
                }
                if(cars[i].isPlaying)
                {
                    cars[i].StopTTS();
                }
            }
        }

        public void Log(object o)
        {
            Debug.Log("<color=blue> " + o + " </color>");
        }
    }
}
