// Stand-in for Android's part in starting the app: creates the activity marked MainLauncher, as
// the system does from the manifest, and keeps the app up until standard input ends.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;

foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
{
    Assembly.LoadFrom(file);
}
Type main = AppDomain.CurrentDomain.GetAssemblies()
    .SelectMany(a => a.GetTypes())
    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
var activity = (Activity)Activator.CreateInstance(main);
activity.PerformCreate(null);
while (Console.ReadLine() != null)
{
}
