// Stand-in for the device side of Xamarin.Essentials on this machine (the served package's portable
// build throws on every device call): a portrait phone screen that can be rotated, speech, browser
// and launcher that print what they would do. Signatures are those of the real package.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public enum DisplayRotation
    {
        Unknown,
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo)
        {
            DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; private set; } = new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        /// <summary>
        /// Turns the phone a quarter turn, as a person would, and tells the subscribers.
        /// </summary>
        public static void Rotate()
        {
            DisplayInfo old = MainDisplayInfo;
            bool portrait = old.Orientation == DisplayOrientation.Landscape;
            MainDisplayInfo = new DisplayInfo(old.Height, old.Width, old.Density,
                portrait ? DisplayOrientation.Portrait : DisplayOrientation.Landscape,
                portrait ? DisplayRotation.Rotation0 : DisplayRotation.Rotation90);
            Console.WriteLine($"屏幕旋转: {MainDisplayInfo.Orientation}");
            MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(MainDisplayInfo));
        }
    }

    public class SpeechOptions
    {
    }

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, SpeechOptions settings, CancellationToken cancelToken = default)
        {
            Console.WriteLine($"朗读: {text}");
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"打开网页: {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"打开网页: {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
        }
    }
}
