/*
 * Settings page that lets the user step the app's font size up or down and shows a preview. The
 * two buttons call AdjustFontSize, which clamps the new size, stores it in Preferences and in
 * MainPage.fontsize, then rebuilds the preview lines from a private MainPage instance. A handler
 * on the shared AppShell back button pops the navigation stack while this page is attached.
 */
using AnesthesiaCrossPlatform.Resources.Strings;
namespace AnesthesiaCrossPlatform;

public class SettingsPage : ContentPage
{
    /// <summary>
    /// Stays in the grid for the page's lifetime; only its children are replaced on each size
    /// change.
    /// </summary>
    StackLayout previewll = new();
    /// <summary>
    /// Its own MainPage instance, used here only to build the preview lines.
    /// </summary>
    MainPage mainPage = new();
    /// <summary>
    /// Kept in a field so the same delegate can be removed later; removing a fresh lambda would not
    /// unsubscribe anything.
    /// </summary>
    EventHandler backClicked;

    public SettingsPage()
    {
        // Every SettingsPage built adds a handler to the shared back button until it leaves the
        // stack. The stack check stops the root page from being popped.
        backClicked = async (s, e) =>
        {
            if (Shell.Current.Navigation.NavigationStack.Count > 1)
            {
                await Shell.Current.Navigation.PopAsync();
            }
        };
        AppShell.backtbi.Clicked += backClicked;
        Title = AppResources.Settings;

        Button fontUp = new Button { Text = AppResources.FontUp, HorizontalOptions = LayoutOptions.Center };
        fontUp.Clicked += (s, e) =>
        {

            AdjustFontSize(1);
        };

        Button fontDown = new Button { Text = AppResources.FontDown, HorizontalOptions = LayoutOptions.Center };
        fontDown.Clicked += (s, e) =>
        {
            AdjustFontSize(-1);
        };

        previewll.Children.Add(getPreview());
      
        // Row 0 holds the two buttons side by side, row 1 the caption across both columns, and row
        // 2 takes the remaining height for the preview.
        Grid grid = new Grid
        {
            Padding = 20,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            },
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            }
        };
        grid.Children.Add(fontDown);
        grid.Children.Add(fontUp);
        Label labelPreview = new Label
          {
              Text = AppResources.Preview,
              HorizontalOptions = LayoutOptions.Center,
              HorizontalTextAlignment = TextAlignment.Center
          };
        grid.Children.Add(labelPreview);

        grid.Children.Add(previewll);

        Grid.SetColumn(fontDown, 0);
        Grid.SetRow(fontDown, 0);

        Grid.SetColumn(fontUp, 1);
        Grid.SetRow(fontUp, 0);

        Grid.SetColumnSpan(labelPreview, 2);
        Grid.SetRow(labelPreview, 1);

        Grid.SetColumnSpan(previewll, 2);
        Grid.SetRow(previewll, 2);
 
        Content = grid;
    }
    void AdjustFontSize(int adjustment)
    {
        // Example: stored 14 with +1 gives 15; at 22, +1 gives 23 and is clamped back to 22; at 4,
        // −1 stays 4. 14 is used when nothing is stored yet.
        int fontsize = Preferences.Get("fontsize1", 14);
        // Set on every press, even when clamping leaves the size unchanged.
        Preferences.Set("fontchange1", true);
        int newsize = (fontsize + adjustment);
        if (newsize < 4)
            newsize = 4;
        if (newsize > 22)
            newsize = 22;
        Preferences.Set("fontsize1", newsize);
        MainPage.fontsize = newsize;

        // The old preview is discarded and rebuilt only after the new size has been stored.
        previewll.Children.Clear();
        previewll.Children.Add(getPreview());

    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
        // Once popped, the page lets go of the shared back button, so one tap pops one page.
        if (args.NavigationType != NavigationType.Push)
            AppShell.backtbi.Clicked -= backClicked;
    }

    /// <summary>
    /// Builds the same four sample drug lines each time; called once at construction and again
    /// after every size change.
    /// </summary>
    View getPreview()
    {
       StackLayout layout = new StackLayout();

        layout.Children.Add(mainPage.GetDrugLine(Drug.LidoPeri, -1));
        layout.Children.Add(mainPage.GetDrugLine(Drug.Fentanyl, -1));
        layout.Children.Add(mainPage.GetDrugLine(Drug.Propofol, -1));
        layout.Children.Add(mainPage.GetDrugLine(Drug.Rocuronium, -1));

        return layout;
    }

}
