/*
 * Checks the home page's Favorites section across two launches that share one data folder, so the
 * second launch reads what the first one wrote. One test checks that six entries are seeded and
 * are not added again. The other taps drug lines to open the action sheet, adds one favourite and
 * removes a seeded one, then checks the saved order on the next launch.
 */
using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class FavoritesTests
{
    /// <summary>
    /// Searches in tree order and skips views with no gesture recognizer, so a drug that is also a
    /// favourite resolves to its line in the Favorites section, which comes before the list
    /// sections.
    /// </summary>
    static View Line(Element element, string nameAndRoute) =>
        All(element).OfType<View>().First(view => view.GestureRecognizers.Count > 0 && Texts(view).First() == nameAndRoute);

    [Fact]
    public void TheSixDefaultsAreSeededOncePerInstall()
    {
        // Both runs must get this folder; a fresh folder per run would look like a new install
        // each time.
        string dataFolder = NewDataFolder();
        string[] seeds = { "Fentanyl IV", "Propofol IV", "Rocuronium IV", "Ondansetron IV", "Neostigmine IV", "Sugammadex IV" };
        Run(async phone =>
        {
            Assert.Equal(seeds, Favorites(phone.CurrentPage()));
            // Calling SetupDBs again after the home page has already set up the database still
            // leaves six favourites, so setting up twice does not seed twice.
            await new Dbc().SetupDBs();
            Assert.Equal(6, (await new Dbc().GetFavorites()).Count);
        }, dataFolder);
        // Same folder, so this launch is not a first install and must show the same six without
        // reseeding.
        Run(async phone =>
        {
            Assert.Equal(seeds, Favorites(phone.CurrentPage()));
            await Settle();
        }, dataFolder);
    }

    [Fact]
    public void AFavoriteIsAddedAndRemovedThroughTheActionSheetAndKept()
    {
        string dataFolder = NewDataFolder();
        Run(async phone =>
        {
            Page home = phone.CurrentPage();
            // Ketamine IM is not a seed, so this is its list line and the sheet offers to add it.
            Tap(Line(home, "Ketamine IM"));
            await Settle();
            var sheet = Assert.IsType<CustomActionSheetModalPage>(phone.CurrentPage());
            Assert.Contains("ketamine", Texts(sheet));
            Tap(Button(sheet, "Add to Favorites"));
            await Settle();
            // The section reloads off the UI thread after the sheet closes, so this polls with
            // Until instead of one Settle.
            Tap(Button(sheet, "Close"));
            await Until(() => Favorites(home).Contains("Ketamine IM"));
            // A new favourite is appended after the existing ones.
            Assert.Equal("Ketamine IM", Favorites(home).Last());

            // The favourite's own line offers to remove it.
            Tap(Line(home, "Fentanyl IV"));
            await Settle();
            Tap(Button(phone.CurrentPage(), "Remove from Favorites"));
            await Until(() => !Favorites(home).Contains("Fentanyl IV"));
            Assert.DoesNotContain("Fentanyl IV", Favorites(home));
        }, dataFolder);
        Run(async phone =>
        {
            // The five remaining seeds keep their order and Ketamine IM stays last, so both the
            // removal and the addition were saved.
            Assert.Equal(new[] { "Propofol IV", "Rocuronium IV", "Ondansetron IV", "Neostigmine IV", "Sugammadex IV", "Ketamine IM" }, Favorites(phone.CurrentPage()));
            await Settle();
        }, dataFolder);
    }
}
