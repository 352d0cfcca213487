using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Setup
{
    // The saves go to a fresh folder of this run, set before SavingScript reads the path.
    [ModuleInitializer]
    internal static void PointSavesAtATemporaryFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "parkour-tests-" + Guid.NewGuid());
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
    }
}
