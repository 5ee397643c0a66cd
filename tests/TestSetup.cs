// The engine stand-in keeps its state in statics, so the tests run one at a time, and PlayerPrefs
// go to a temporary file instead of the player's own.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), $"platformer-tests-{Environment.ProcessId}.prefs"));
    }
}
