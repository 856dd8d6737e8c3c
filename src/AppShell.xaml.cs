/*
 * Sets up the shell's four toolbar items, taken from the XAML, with emoji labels and click
 * handlers, and keeps them in static fields so other code can reach them. Each click disables all
 * four items and pushes its own page onto the navigation stack. The constructor also resets three
 * "WasRunning" preference flags to false on every startup.
 */
namespace AnesthesiaCrossPlatform;

public partial class AppShell : Shell
{
    public static ToolbarItem opioidtbi;
    public static ToolbarItem settingstbi;
    public static ToolbarItem syndromestbi;
    public static ToolbarItem codetbi;
    /// <summary>
    /// Unlike the other four, this one is created here rather than taken from the XAML.
    /// </summary>
    public static ToolbarItem backtbi = new ToolbarItem();
    public AppShell()
    {
        InitializeComponent();
        if(DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            this.Title="";
        }
        // Each new AppShell overwrites these static fields, so they point at the most recent
        // shell's items.
        opioidtbi = OpioidToolBarItem;
        opioidtbi.Text = "💊";
        opioidtbi.Clicked += Opioidtbi_Clicked;
        settingstbi = SettingsToolBarItem;
        // U+FE0F asks the renderer to draw the gear as a colour emoji rather than as plain text.
        settingstbi.Text = "⚙\uFE0F";
        settingstbi.Clicked += OnSettingsClicked;
        syndromestbi = SyndromesToolBarItem;
        syndromestbi.Text = "📖";
        syndromestbi.Clicked += OnSyndromesClicked;
        codetbi = CodeToolBarItem;
        codetbi.Text = "🚨";
        codetbi.Clicked += Codetbi_Clicked;
        // These flags are cleared each time a shell is built, so a value left over from an earlier
        // run never carries into this one.
        Preferences.Set("CountupWasRunning", false);
        Preferences.Set("Countdown0WasRunning", false);
        Preferences.Set("Countdown1WasRunning", false);
       
    }

    private async void Opioidtbi_Clicked(object sender, EventArgs e)
    {
        // All four items are disabled before the await, so a second tap cannot push another page
        // while this push is pending; nothing in this class re-enables them.
        settingstbi.IsEnabled = false;
        syndromestbi.IsEnabled = false;
        codetbi.IsEnabled = false;
        opioidtbi.IsEnabled = false;
        await Navigation.PushAsync(new OpioidConverterPage());
    }

    private async void Codetbi_Clicked(object sender, EventArgs e)
    {
        opioidtbi.IsEnabled = false;
        settingstbi.IsEnabled = false;
        syndromestbi.IsEnabled = false;
        codetbi.IsEnabled = false;
        await Navigation.PushAsync(new CodePage());
    }

   private async void OnSyndromesClicked(object sender, EventArgs e)
   {
        opioidtbi.IsEnabled = false;
        settingstbi.IsEnabled = false;
        syndromestbi.IsEnabled = false;
        codetbi.IsEnabled = false;
        await Navigation.PushAsync(new SyndromePage());
   }
    private async void OnSettingsClicked(object sender, EventArgs e)
    {
        opioidtbi.IsEnabled = false;
        settingstbi.IsEnabled = false;
        syndromestbi.IsEnabled = false;
        codetbi.IsEnabled = false;
        await Navigation.PushAsync(new SettingsPage());
    }
}
