using System.Diagnostics;
using AnesthesiaCrossPlatform;
using AnesthesiaCrossPlatform.Resources.Strings;
using StandInPhone;

// The app keeps state in statics (the shared speech switch, the toolbar items, the font size), as
// one app on one phone does, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Starts the app on the stand-in phone and runs a test on its UI thread.
/// </summary>
static class OnPhone
{
    public static void Run(Func<Phone, Task> test, string dataFolder = null)
    {
        dataFolder ??= NewDataFolder();
        // The shared back button is static: each run gets the new one that a new process has.
        AppShell.backtbi = new ToolbarItem();
        Phone.Loop.Run(async () =>
        {
            Phone phone = Phone.Start(dataFolder);
            // The home page opens its database as it appears and then shows the favourites.
            await Until(() => Favorites(phone.CurrentPage()).Count > 0);
            await test(phone);
            return true;
        }, TimeSpan.FromMinutes(2));
    }

    public static string NewDataFolder() => Directory.CreateTempSubdirectory("anesthesia-test").FullName;

    /// <summary>
    /// Time for what a tap started on the UI thread: a push, an alert.
    /// </summary>
    public static Task Settle() => Task.Delay(200);

    /// <summary>
    /// Time for what runs off the UI thread, such as the database: until a condition holds, at most 20 s.
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        for (Stopwatch watch = Stopwatch.StartNew(); !condition() && watch.Elapsed < TimeSpan.FromSeconds(20);)
            await Task.Delay(50);
    }

    /// <summary>
    /// The lines of the home page's Favorites section: between its header and the first section of the list.
    /// </summary>
    public static List<string> Favorites(Page home)
    {
        List<string> texts = Texts(home);
        int start = texts.IndexOf("Favorites") + 1;
        return texts.GetRange(start, texts.IndexOf(AppResources.EmergencyDrugs) - start).Where((text, i) => i % 2 == 0).ToList();
    }

    /// <summary>
    /// Every element under one, in order.
    /// </summary>
    public static IEnumerable<Element> All(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(All));

    public static List<string> Texts(Element element) => All(element).OfType<Label>().Select(label => label.Text).ToList();

    /// <summary>
    /// The text beside a drug line's name, its dose, within a part of the page.
    /// </summary>
    public static string Dose(Element element, string nameAndRoute)
    {
        List<string> texts = Texts(element);
        return texts[texts.IndexOf(nameAndRoute) + 1];
    }

    /// <summary>
    /// Shown on screen: it and every element above it visible.
    /// </summary>
    public static bool Shown(Element element) =>
        element == null || ((element is not VisualElement visual || visual.IsVisible) && Shown(element.Parent));

    /// <summary>
    /// Opens a tool from the toolbar and gives its page.
    /// </summary>
    public static async Task<Page> Open(Phone phone, ToolbarItem tool)
    {
        Tap(tool);
        await Settle();
        return phone.CurrentPage();
    }

    /// <summary>
    /// Opens a syndrome's details over the syndrome search, taps the shared back button once, and
    /// tells whether the search is on top again.
    /// </summary>
    public static async Task<bool> OneBackTapPopsOnePage(Phone phone)
    {
        Page search = await Open(phone, AppShell.syndromestbi);
        ListView list = All(search).OfType<ListView>().Single();
        list.SelectedItem = list.ItemsSource.Cast<SyndromeClass>().First();
        await Settle();
        Tap(AppShell.backtbi);
        await Settle();
        return phone.CurrentPage() == search;
    }

    public static Button Button(Element element, string text) => All(element).OfType<Button>().First(b => b.Text == text);

    public static void Tap(Button button) => ((IButtonController)button).SendClicked();

    public static void Tap(ToolbarItem item) => ((IMenuItemController)item).Activate();

    /// <summary>
    /// Taps a line that carries a TapGestureRecognizer, such as a drug line.
    /// </summary>
    public static void Tap(View line)
    {
        TapGestureRecognizer tap = line.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        tap.Command.Execute(tap.CommandParameter);
    }
}
