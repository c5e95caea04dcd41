// Stand-in of the Android launcher: creates the [Application] class, runs its OnCreate, starts
// the activity marked MainLauncher = true, then runs the main looper (the device's console).
using System;

Android.Stub.Device.Launch(typeof(TvPlay001.Droid.MainActivity).Assembly);
Android.OS.Looper.Loop();
Environment.Exit(0);
