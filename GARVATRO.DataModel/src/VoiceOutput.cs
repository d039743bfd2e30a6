/*
 * Wraps the platform's speech synthesizer for spoken output; it is created once in the
 * constructor. If creation throws or gives null, speaker stays null, and every member then does
 * nothing or returns an empty string. Each call to the synthesizer also swallows its exceptions.
 * Progress and completion events from the synthesizer are passed on to SpeakPosition and
 * SpeakCompleted subscribers through Helper.CallDelegateOnMainThread.
 */
using System;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class VoiceOutput
    {
        private ISpeechSynthesizer speaker;
        private VoiceOutputPositionHandler _speakPosition;
        private VoiceOutputCompletedHandler _speakCompleted;

        /// <summary>
        /// Forwards only when someone has subscribed; the event arguments are not passed on.
        /// </summary>
        private void speaker_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
            if (_speakCompleted != null)
            {
                Helper.CallDelegateOnMainThread(_speakCompleted);
            }
        }

        /// <summary>
        /// Passes on the character position and count reported for the text being spoken.
        /// </summary>
        private void speaker_SpeakProgress(object sender, SpeakProgressEventArgs e)
        {
            if (_speakPosition != null)
            {
                Helper.CallDelegateOnMainThread(_speakPosition, e.CharacterPosition, e.CharacterCount);
            }
        }

        public VoiceOutput()
        {
            try
            {
                speaker = GARVATRODataModel.Platform.CreateSpeech();
                if (speaker != null)
                {
                    speaker.SetOutputToDefaultAudioDevice();
                    speaker.SpeakProgress += new SpeakProgressDelegate(speaker_SpeakProgress);
                    speaker.SpeakCompleted += new SpeakCompletedDelegate(speaker_SpeakCompleted);
                }
            }
            catch (Exception)
            {
                speaker = null;
            }
        }

        public string VoiceId
        {
            // Returns the Id of the selected voice, or an empty string when there is no
            // synthesizer, no voice or an error.
            get
            {
                if (speaker != null)
                {
                    try
                    {
                        if (speaker.Voice != null)
                            return speaker.Voice.Id;
                    }
                    catch (Exception)
                    {
                    }
                }
                return "";
            }
            // Looks the Id up among the installed voices and selects the first match by its Name;
            // an unknown Id leaves the current voice unchanged.
            set
            {
                if (speaker != null)
                {
                    try
                    {
                        foreach (var vi in speaker.GetInstalledVoices())
                        {
                            if (vi.Id == value)
                            {
                                speaker.SelectVoice(vi.Name);
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Starts speaking without waiting; progress and completion arrive later through the
        /// events.
        /// </summary>
        public void Speak(string text)
        {
            if (speaker != null)
            {
                try
                {
                    speaker.SpeakAsync(text);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Cancels all speech started through SpeakAsync, including the text being spoken.
        /// </summary>
        public void Reset()
        {
            if (speaker != null)
            {
                try
                {
                    speaker.SpeakAsyncCancelAll();
                }
                catch (Exception)
                {
                }
            }
        }

        public event VoiceOutputPositionHandler SpeakPosition { add { _speakPosition += value; } remove { _speakPosition -= value; } }
        public event VoiceOutputCompletedHandler SpeakCompleted { add { _speakCompleted += value; } remove { _speakCompleted -= value; } }

        /// <summary>
        /// Returns the first two characters of the voice's culture, so "en-US" gives "en". A
        /// culture shorter than two characters throws inside the getter and yields an empty string.
        /// </summary>
        public string CurrentVoiceLang
        {
            get
            {
                if (speaker != null)
                {
                    try
                    {
                        if (speaker.Voice != null)
                            return speaker.Voice.Culture.Substring(0, 2);
                    }
                    catch (Exception)
                    {
                    }
                }
                return "";
            }
        }


    }
}
