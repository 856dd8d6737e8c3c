/*
 * Runs a first-launch reset, then installs the shell as the main page; on iOS the shell is wrapped
 * in a NavigationPage. Static lists of countup and countdown buttons and a shared audio switch
 * live here for app-wide access.
 */
namespace AnesthesiaCrossPlatform;

public partial class App : Application
{
    public static List<CountupButton> ActiveCountupButtons { get; } = new List<CountupButton>();
    public static List<CountdownButton> ActiveCountdownButtons { get; } = new List<CountdownButton>();

    public static Switch audioSwitch = new Switch();
    
	protected override void OnSleep()
	{
        base.OnSleep();
	}

    public App()
	{
        InitializeComponent();
        runFirstTime();
        if(DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            MainPage = new NavigationPage(new AppShell() { Title="" });
        }
        else
            MainPage = new AppShell() { Title="" };
    }

    private void runFirstTime()
    {
        // A missing key defaults to true, so a fresh install, or one whose preferences were wiped,
        // counts as a first launch.
        bool firstLaunch = Preferences.Get("firstLaunch", true); // Check if app is newly downloaded, in which case clear settings and cached data
        if(firstLaunch == true)
        {
            Preferences.Clear();
            string appDataDirectory = FileSystem.AppDataDirectory;
            // GetFiles lists only files directly in the folder, so subfolders and their contents
            // survive the reset.
            string[] files = Directory.GetFiles(appDataDirectory);
            foreach (string file in files)
            {
                File.Delete(file);
            }
            // Set after Clear, otherwise Clear would erase the flag and every launch would reset
            // again.
            Preferences.Set("firstLaunch", false);
        }  
    }
}
