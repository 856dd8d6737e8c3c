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
        dataFolder ??= Directory.CreateTempSubdirectory("anesthesia-test").FullName;
        Phone.Loop.Run(async () =>
        {
            Phone phone = Phone.Start(dataFolder);
            // The home page opens its database as it appears.
            await Task.Delay(500);
            await test(phone);
            return true;
        }, TimeSpan.FromMinutes(2));
    }

    /// <summary>
    /// Every element under one, in order.
    /// </summary>
    public static IEnumerable<Element> All(Element element) =>
        new[] { element }.Concat(((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(All));

    public static void Tap(Button button) => ((IButtonController)button).SendClicked();

    public static Button Button(Page page, string text) => All(page).OfType<Button>().First(b => b.Text == text);
}
