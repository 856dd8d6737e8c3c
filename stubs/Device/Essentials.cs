// Stands in for the phone's own services: preferences, storage, device facts, the screen, speech,
// the browser and the mail app, as the app calls them.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace StandInPhone;

/// <summary>
/// Every member here ignores the sharedName argument, so all keys share one store. MAUI instead
/// keeps a separate set of preferences for each shared name.
/// </summary>
public static class Essentials
{
    /// <summary>
    /// Installs the services below over the data folder, the phone's storage: preferences in
    /// shared_prefs/, the app's files in files/, which is also LocalApplicationData, as on a phone.
    /// </summary>
    public static void Install(string dataFolder, UiLoop loop)
    {
        string files = Path.Combine(dataFolder, "files");
        Directory.CreateDirectory(files);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", files);
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(dataFolder, "shared_prefs", "preferences.json")));
        Set(typeof(FileSystem), "SetCurrent", new AppFileSystem(files));
        Set(typeof(DeviceInfo), "SetCurrent", new AndroidDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new Display());
        Set(typeof(TextToSpeech), "SetDefault", new Speech());
        Set(typeof(Browser), "SetDefault", new PrintingBrowser());
        Set(typeof(Email), "SetDefault", new PrintingEmail());
        DependencyService.Register<IFontNamedSizeService, NamedSizes>();
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { (Func<bool>)(() => !loop.IsDispatchRequired), (Action<Action>)(action => loop.Dispatch(action)) });
    }

    static void Set(Type type, string setter, object implementation) =>
        type.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });
}

/// <summary>
/// Preferences kept as text in one file, written on every change, so they last across runs.
/// </summary>
class FilePreferences : IPreferences
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public FilePreferences(string path)
    {
        this.path = path;
        values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
    }

    public bool ContainsKey(string key, string sharedName) => values.ContainsKey(key);

    public void Remove(string key, string sharedName)
    {
        values.Remove(key);
        Save();
    }

    public void Clear(string sharedName)
    {
        values.Clear();
        Save();
    }

    public void Set<T>(string key, T value, string sharedName)
    {
        values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        Save();
    }

    public T Get<T>(string key, T defaultValue, string sharedName) =>
        values.TryGetValue(key, out string value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }
}

class AppFileSystem : IFileSystem
{
    public AppFileSystem(string appDataDirectory) => AppDataDirectory = appDataDirectory;
    public string AppDataDirectory { get; }
    /// <summary>
    /// Asking for the cache folder or a packaged file throws in this stub. MAUI gives the cache
    /// path and opens files bundled with the app.
    /// </summary>
    public string CacheDirectory => throw new NotSupportedException();
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new NotSupportedException();
    public Task<bool> AppPackageFileExistsAsync(string filename) => throw new NotSupportedException();
}

class AndroidDeviceInfo : IDeviceInfo
{
    public string Model => "Stand-in";
    public string Manufacturer => "Stand-in";
    public string Name => "Stand-in phone";
    public string VersionString => "14";
    public Version Version => new Version(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

class Display : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}

/// <summary>
/// Prints what it says and takes as long as saying it takes, at 180 words a minute.
/// </summary>
class Speech : ITextToSpeech
{
    /// <summary>
    /// Listing voices throws here, where MAUI returns the device's locales. SpeakAsync only prints
    /// and waits, and no voice is heard.
    /// </summary>
    public Task<IEnumerable<Locale>> GetLocalesAsync() => throw new NotSupportedException();

    public Task SpeakAsync(string text, SpeechOptions options = null, CancellationToken cancelToken = default)
    {
        Console.WriteLine("(speaks) " + text);
        int words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
        return Task.Delay(TimeSpan.FromSeconds(words / 3.0), cancelToken);
    }
}

/// <summary>
/// The text sizes that XAML names (FontSize="Title"), as an Android phone gives them.
/// </summary>
class NamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Caption => 12,
        _ => 14
    };
}

class PrintingBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Console.WriteLine("(opens) " + uri);
        return Task.FromResult(true);
    }
}

class PrintingEmail : IEmail
{
    /// <summary>
    /// Composing always counts as supported and prints only the subject and body. MAUI opens the
    /// mail app with the recipients and attachments too.
    /// </summary>
    public bool IsComposeSupported => true;

    public Task ComposeAsync(EmailMessage message)
    {
        Console.WriteLine("(email) " + message.Subject);
        Console.WriteLine(message.Body);
        return Task.CompletedTask;
    }
}
