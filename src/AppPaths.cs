using System;
using System.IO;

namespace VisionPickPlace;

/// <summary>
/// Keeps writable application folders away from the versioned code deployment.
/// </summary>
internal static class AppPaths
{
    internal const string RootMarkerFileName = "visionpickplace.root";
    internal const string HostExecutableFileName = "VisionPickPlaceSTM32F103.exe";
    internal const string UpdaterExecutableFileName = "HostUpdater.exe";

    /// <summary>
    /// Trailing separators are trimmed so the stored directory has one canonical form for the
    /// updater.
    /// </summary>
    private static readonly string _appDirectory = Path.GetFullPath(AppContext.BaseDirectory)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

    internal static string AppDirectory => _appDirectory;
    internal static string DataDirectory => Path.Combine(_appDirectory, "Data");
    internal static string UpdatesDirectory => Path.Combine(_appDirectory, "Updates");
    internal static string RootMarkerPath => Path.Combine(_appDirectory, RootMarkerFileName);
    /// <summary>
    /// Lives under the user's local application data, outside the deployment, so it survives
    /// replacing the application folder.
    /// </summary>
    internal static string UpdaterRunnerDirectory => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "GarvidorTech",
        "VisionPickPlaceSTM32F103",
        "Updater");
    internal static string RememberedApplicationPath => Path.Combine(
        UpdaterRunnerDirectory,
        "application-path.txt");

    internal static void EnsureRuntimeDirectories()
    {
        Directory.CreateDirectory(DataDirectory);
        Directory.CreateDirectory(UpdatesDirectory);
        Directory.CreateDirectory(UpdaterRunnerDirectory);
        // Runs after the updater directory exists, since the pointer file is written there.
        RememberApplicationDirectory();
        CleanupTransientUpdaterFiles();
    }

    internal static string GetUpdatePath(string fileName)
    {
        // Only the file-name part is kept, so a path such as "..\x.zip" still resolves inside
        // Updates.
        string safeName = Path.GetFileName(fileName);
        if (string.IsNullOrWhiteSpace(safeName))
            throw new ArgumentException("A valid update file name is required.", nameof(fileName));

        return Path.Combine(UpdatesDirectory, safeName);
    }

    private static void RememberApplicationDirectory()
    {
        // The updater can be copied to a temporary executable. This pointer lets
        // the main application locate the official updater in the deployment root.
        string temporaryPointer = RememberedApplicationPath + ".tmp";
        // Write-then-move replaces the pointer in one step, so a reader never sees a partly
        // written path.
        File.WriteAllText(temporaryPointer, _appDirectory);
        if (File.Exists(RememberedApplicationPath))
            File.Delete(RememberedApplicationPath);
        File.Move(temporaryPointer, RememberedApplicationPath);
    }

    private static void CleanupTransientUpdaterFiles()
    {
        try
        {
            // Only transient "HostUpdater-*.exe" copies match; the official updater name has no
            // dash suffix.
            foreach (string file in Directory.EnumerateFiles(UpdaterRunnerDirectory, "HostUpdater-*.exe"))
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    // A transient copy can still be active while its parent exits.
                    // The next application start will remove it.
                }
            }
        }
        catch
        {
            // Cleanup must not prevent the application from starting.
        }
    }
}
