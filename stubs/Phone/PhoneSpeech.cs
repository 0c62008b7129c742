// Stands in for the phone's text-to-speech (the app's ElbeRio.ISpeak, SpeechSynth on the phone):
// prints what it is asked to say as `SAY: <text>` and keeps it in Said.
using System;
using System.Collections.Generic;
using ElbeRio;

namespace Phone
{
	public class PhoneSpeech : ISpeak
	{
		public List<string> Said { get; } = new List<string>();

		public void SpeakLanguageOrDefault(string message)
		{
			Said.Add(message);
			Console.WriteLine("SAY: " + message);
		}
	}
}
