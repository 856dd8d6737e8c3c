/*
 * Leaves a preference and a file in the data folder before any launch. It checks that the first
 * launch clears both and records that it ran, and that a second launch keeps what the first one
 * wrote.
 */
using StandInPhone;
using static Tests.OnPhone;

namespace Tests;

public class StartTests
{
    [Fact]
    public void TheFirstLaunchClearsPreferencesAndFilesAndLaterLaunchesKeepThem()
    {
        string dataFolder = NewDataFolder();
        // What an earlier install left behind.
        Essentials.Install(dataFolder, Phone.Loop);
        Preferences.Set("eventlog", "old log");
        File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "old.txt"), "old");

        Run(async phone =>
        {
            Assert.False(Preferences.ContainsKey("eventlog"));
            Assert.False(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "old.txt")));
            // The default is true, so false shows the first launch stored its flag.
            Assert.False(Preferences.Get("firstLaunch", true));
            Preferences.Set("eventlog", "kept log");
            File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "kept.txt"), "kept");
            await Settle();
        }, dataFolder);

        // The flag is already false, so nothing written during the first launch is cleared.
        Run(async phone =>
        {
            Assert.Equal("kept log", Preferences.Get("eventlog", ""));
            Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "kept.txt")));
            await Settle();
        }, dataFolder);
    }
}
