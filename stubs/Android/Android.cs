// Stand-in for the Android platform, which these machines lack: only the members that the app's
// Android head calls. The launcher (stubs/Launcher) plays the system's part and creates the activity.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids are fixed in the generated table, so there is nothing to update here.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Content.Context
    {
        /// <summary>
        /// What the system calls to start the activity.
        /// </summary>
        public void PerformCreate(OS.Bundle savedInstanceState)
        {
            Application.Context = this;
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }
    }

    public static class Application
    {
        public static Content.Context Context { get; internal set; }
    }
}
