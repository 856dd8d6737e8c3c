/*
 * Opens the syndrome search and reads the list's ItemsSource after each query. The test checks
 * sorting, fuzzy matching on names and summaries, and that selecting an entry opens its details
 * page.
 */
using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class SyndromeTests
{
    [Fact]
    public void TheSearchKeepsFuzzyMatchesAndOpensTheOneSelected() => Run(async phone =>
    {
        Page page = await Open(phone, AppShell.syndromestbi);
        SearchBar search = All(page).OfType<SearchBar>().Single();
        ListView list = All(page).OfType<ListView>().Single();
        // Reads ItemsSource again on each call, because each query replaces the list.
        List<string> Names() => list.ItemsSource.Cast<SyndromeClass>().Select(s => s.Syndrome).ToList();

        List<string> all = Names();
        Assert.True(all.Count >= 4);
        // The unfiltered list is sorted by name, ignoring case.
        Assert.Equal(all.OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase), all);

        // The missing letter still finds the one syndrome.
        search.Text = "marfn";
        Assert.Equal(new[] { "Marfan Syndrome" }, Names());
        // The summary is searched too.
        search.Text = "fibrillin";
        Assert.Equal(new[] { "Marfan Syndrome" }, Names());
        // A one-letter query returns the full list in the same order.
        search.Text = "m";
        Assert.Equal(all, Names());

        SyndromeClass marfan = list.ItemsSource.Cast<SyndromeClass>().First(s => s.Syndrome == "Marfan Syndrome");
        // Setting SelectedItem pushes a details page whose BindingContext is that same object.
        list.SelectedItem = marfan;
        await Settle();
        var details = Assert.IsType<SyndromeDetailsPage>(phone.CurrentPage());
        Assert.Same(marfan, details.BindingContext);
        Assert.Contains(marfan.Cardiac, Texts(details));
    });
}
