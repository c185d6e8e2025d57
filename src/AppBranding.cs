using System;
using System.Drawing;
using System.IO;

namespace VisionPickPlace;

/// <summary>
/// Loads branding assets from the application directory so the same
/// executable can be copied to another machine without extra installation.
/// </summary>
internal static class AppBranding
{
    private const string AssetsDirectoryName = "Assets";
    private const string LogoFileName = "VELNETRA-Logo2.png";
    private const string IconFileName = "AppIcon.ico";

    internal static Image LoadLogoImage()
    {
        string logoPath = Path.Combine(
            AppContext.BaseDirectory,
            AssetsDirectoryName,
            LogoFileName);

        // Clone the PNG before the source image and file stream are closed.
        return LoadBitmapNoLock(logoPath);
    }

    internal static Icon LoadIcon()
    {
        string iconPath = Path.Combine(
            AppContext.BaseDirectory,
            AssetsDirectoryName,
            IconFileName);

        // A missing icon yields null, so callers must handle the default icon case.
        if (!File.Exists(iconPath))
            return null;

        // Clone the ICO as well so the tray icon remains valid after stream disposal.
        using MemoryStream iconStream = new(File.ReadAllBytes(iconPath));
        using Icon icon = new(iconStream);
        return (Icon)icon.Clone();
    }

    private static Image LoadBitmapNoLock(string path)
    {
        if (!File.Exists(path))
            return null;

        using MemoryStream stream = new(File.ReadAllBytes(path));
        using Image image = Image.FromStream(stream);
        // Copying into a new Bitmap detaches it from the stream, which is disposed on return.
        return new Bitmap(image);
    }
}
