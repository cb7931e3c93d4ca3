using System;
using System.Runtime.CompilerServices;
using Xunit;

// The stand-in's engine is one per process, as Unity's is, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    /// <summary>The device language is this machine's; the tests expect English unless they set one.</summary>
    [ModuleInitializer]
    internal static void UseEnglish()
    {
        Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
    }
}
