/*
 * Implements the shared ITextToSpeech interface on Android by passing text to Xamarin.Essentials
 * speech.
 */
using System;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;
using Xamarin.Forms;
using 语文学习助手.Services;

namespace 语文学习助手.Droid
{
    public class TextToSpeechService : ITextToSpeech
    {
        public async void Speak(string text)
        {
            // A new SpeechOptions leaves locale, pitch and volume at their defaults.
            await TextToSpeech.SpeakAsync(text, new SpeechOptions());
        }
    }
}
