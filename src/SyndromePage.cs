/*
 * Shows a searchable list of syndromes loaded from a JSON resource and opens a details page for
 * the chosen entry. The constructor hooks the shared shell back button, disables the settings and
 * syndromes toolbar items, builds the search bar and list, and fills the list with the full sorted
 * collection. Typing two or more characters swaps the list source for a fuzzy-filtered subset of
 * that collection, and shorter text restores it.
 */
using AnesthesiaCrossPlatform.Resources.Strings;
using FuzzySharp;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace AnesthesiaCrossPlatform;

public class SyndromePage : ContentPage
{
    private SearchBar searchEntry;


    private ListView syndromesListView;
    private List<SyndromeClass> syndromes;
    private EventHandler backClicked;

    public SyndromePage()
    {
        // Popping only when more than one page is stacked leaves the back button doing nothing on
        // the root page.
        backClicked = async (s, e) =>
        {
            if (Shell.Current.Navigation.NavigationStack.Count > 1) await Shell.Current.Navigation.PopAsync();
        };
        AppShell.backtbi.Clicked += backClicked;

        Title = "Syndrome Search";
        AppShell.settingstbi.IsEnabled = false;
        AppShell.syndromestbi.IsEnabled = false;

        // The resource value is the JSON text itself and is deserialized directly, not read from a
        // file.
        // Sorting uses the current culture and ignores case, so the list order can differ between
        // device languages.
        syndromes =
            JsonConvert.DeserializeObject<List<SyndromeClass>>(AppResources.SyndromesArray).OrderBy(s => s.Syndrome,
                StringComparer.CurrentCultureIgnoreCase).ToList();

        searchEntry = new SearchBar
        {
            HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Start, CancelButtonColor = Colors.DarkGray,
            PlaceholderColor = Colors.DarkGray, TextColor = Colors.Black, BackgroundColor = Colors.LightGray,
            Placeholder = "Enter syndrome or description...", FontSize = 16
        };
        searchEntry.TextChanged += SearchEntry_TextChanged;

        var template = new DataTemplate(() =>
        {
            var cell = new TextCell();

            cell.SetBinding(TextCell.TextProperty, "Syndrome");
            // On iOS the text color follows the light or dark theme, while other platforms use
            // black against the page's white background.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                cell.SetAppThemeColor(TextCell.TextColorProperty, Colors.DarkGray, Colors.LightGray);
            else
                cell.TextColor = Colors.Black;
            return cell;
        });

        syndromesListView = new ListView { ItemTemplate = template };
        syndromesListView.ItemSelected += SyndromesListView_ItemSelected;
        Content = new StackLayout
        {
            Padding = 20,
            BackgroundColor = Colors.White,
            Children = { searchEntry, syndromesListView }
        };

        syndromesListView.ItemsSource = syndromes;
    }

    private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Fewer than two characters, including cleared text, shows the whole sorted list again.
        if (e.NewTextValue.Length < 2)
        {
            syndromesListView.ItemsSource = syndromes;
            return;
        }

        // Query and fields are lowercased and matched with FuzzySharp's partial ratio, so a query
        // that appears inside a field scores 100, as "card" does inside "cardiomyopathy". An entry
        // stays if its name or its summary scores above 70, and a score of exactly 70 fails.
        syndromesListView.ItemsSource = syndromes.Where(s =>
                Fuzz.PartialRatio(e.NewTextValue.ToLower(), s.Syndrome == null ? e.NewTextValue.ToLower() : s.Syndrome.ToLower()) >
                70
                ||
                Fuzz.PartialRatio(e.NewTextValue.ToLower(),
                                    s.BriefSummary == null ? e.NewTextValue.ToLower() : s.BriefSummary.ToLower()) >
                70)
            .ToList();
    }

    private async void SyndromesListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Only a SyndromeClass selection opens a page, and it receives that selected object.
        if (e.SelectedItem is SyndromeClass selectedSyndrome) await Navigation.PushAsync(new SyndromeDetailsPage(selectedSyndrome));
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Once popped, the page lets go of the shared back button; a pushed details page keeps it.
        if (args.NavigationType != NavigationType.Push)
            AppShell.backtbi.Clicked -= backClicked;
    }
}
