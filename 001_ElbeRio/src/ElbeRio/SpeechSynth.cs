/*
 * Speaks a message through an Android TextToSpeech engine, flushing anything already queued. If
 * the UI language is in the shared default list, the engine keeps its current language; otherwise
 * it switches to US English first. Exceptions are logged, not thrown.
 */
using System;
using System.Linq;
using System.Globalization;
using Android.Media;
using Android.Speech.Tts;

namespace ElbeRio
{
    public class SpeechSynth : ISpeak
    {
        public TextToSpeech _synth;

        public SpeechSynth(TextToSpeech synth)
        {
            _synth = synth;
        }

        public void SpeakLanguageOrDefault(string message)
        {
            try
            {
                var lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (!string.IsNullOrEmpty(lang) && BelroVik.CommonState.DEFAULT_LANGUAGES.Contains(lang.ToLower()))
                {
                    _synth.Speak(message, QueueMode.Flush, null);
                }
                else
                {
                    // This language setting stays on the engine for later calls.
                    _synth.SetLanguage(Java.Util.Locale.Us);
                    _synth.Speak(message, QueueMode.Flush, null);
                }
            }
            catch(Exception ex)
            {
                BelroVik.Logger.WriteLine(ex);
            }
        }
    }

}
