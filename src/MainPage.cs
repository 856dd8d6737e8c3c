using AnesthesiaCrossPlatform.Resources.Strings;
namespace AnesthesiaCrossPlatform;

/// <summary>
/// Home page: the weight row, the favourites and every drug with its dose for that weight. Other
/// pages also create it only to build drug lines from its kg and fontsize.
/// </summary>
public class MainPage : ContentPage
{
    public double kg;
    /// <summary>
    /// Text size of the drug lines; SettingsPage sets it when the user changes it.
    /// </summary>
    public static int fontsize = Preferences.Get("fontsize1", 14);
    float weight;
    int weightunits;
    Entry et_wt;
    Picker rg_wt;
    StackLayout favoritesll = new StackLayout(), drugsll = new StackLayout();
    /// <summary>
    /// Opened when the page first appears, so a MainPage used only as a row builder never opens
    /// the database.
    /// </summary>
    Dbc dbc;
    List<Dbc.Favorite> favorites = new List<Dbc.Favorite>();

    public MainPage()
    {
        // The same stored weight and units as the Code page, read by the same rule.
        weight = Preferences.Get("weight1", 25f);
        weightunits = Preferences.Get("weightunits1", 1);
        setKg();

        et_wt = new Entry { HorizontalTextAlignment = TextAlignment.Center, MaxLength = 10, Text = weight.ToString(), FontSize = 16, WidthRequest = 60, Keyboard = whichNumericKeyboard() };
        rg_wt = new Picker { Title = AppResources.WeightUnits, ItemsSource = new List<string> { "lb", "kg" }, SelectedIndex = weightunits };
        // Attached after the first values are set, so building the page redraws nothing.
        et_wt.TextChanged += Et_wt_TextChanged;
        rg_wt.SelectedIndexChanged += Rg_wt_SelectedIndexChanged;
        StackLayout weightll = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Children = { new Label { Text = AppResources.WeightLabel, VerticalOptions = LayoutOptions.Center }, et_wt, rg_wt }
        };

        Content = new ScrollView
        {
            Content = new StackLayout { Children = { weightll, favoritesll, drugsll } }
        };
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // AppShell disables all four before pushing a page and leaves it to this page to enable
        // them again.
        AppShell.opioidtbi.IsEnabled = true;
        AppShell.codetbi.IsEnabled = true;
        AppShell.syndromestbi.IsEnabled = true;
        AppShell.settingstbi.IsEnabled = true;
        // The Code page saved its weight and units when it was left.
        if (Preferences.Get("fromcpr", false))
        {
            Preferences.Set("fromcpr", false);
            et_wt.Text = Preferences.Get("weight1", 25f).ToString();
            rg_wt.SelectedIndex = Preferences.Get("weightunits1", 1);
        }
        // Redrawn each time, so a font size changed in Settings shows.
        updateDrugs();
        if (dbc == null)
        {
            dbc = new Dbc();
            await dbc.SetupDBs();
            await reloadFavorites();
        }
    }

    void Et_wt_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Text that does not parse is ignored and the last weight stays in effect.
        if (float.TryParse(e.NewTextValue, out float result))
        {
            weight = result;
            setKg();
            Preferences.Set("weight1", weight);
            updateDrugs();
        }
    }

    void Rg_wt_SelectedIndexChanged(object sender, EventArgs e)
    {
        weightunits = rg_wt.SelectedIndex;
        setKg();
        Preferences.Set("weightunits1", weightunits);
        updateDrugs();
    }

    void setKg()
    {
        // Index 0 is pounds, index 1 kg.
        switch (weightunits)
        {
            case 0: kg = weight / 2.2; break;
            case 1: kg = weight; break;
        }
    }

    async Task reloadFavorites()
    {
        favorites = await dbc.GetFavorites();
        updateFavorites();
    }

    void updateFavorites()
    {
        favoritesll.Children.Clear();
        favoritesll.Children.Add(GetHeaderLine("Favorites", Colors.DarkGray));
        foreach (Dbc.Favorite fave in favorites)
        {
            favoritesll.Children.Add(GetDrugLine((Drug)fave.FaveInt, fave._id));
            favoritesll.Children.Add(ruler());
        }
    }

    void updateDrugs()
    {
        updateFavorites();
        drugsll.Children.Clear();
        foreach (Drug drug in Enum.GetValues(typeof(Drug)))
        {
            DrugProperties drugProperties = DrugData.DrugInformation[drug];
            if (drugProperties.Route == "Header")
            {
                drugsll.Children.Add(GetHeaderLine(drugProperties.DisplayName, Colors.DarkGray));
            }
            else
            {
                drugsll.Children.Add(GetDrugLine(drug));
                drugsll.Children.Add(ruler());
            }
        }
    }

    public static Keyboard whichNumericKeyboard()
    {
        return Keyboard.Numeric;
    }

    public View GetHeaderLine(string text, Color color, bool underline = true, int id = -1)
    {
        StackLayout layoutLine = new StackLayout() { Orientation = StackOrientation.Vertical };
        layoutLine.Children.Add(new Label { Text = text, BackgroundColor = color, TextColor = Colors.White, FontAttributes = FontAttributes.Bold, FontSize = fontsize, Padding = 4 });
        if (underline)
        {
            layoutLine.Children.Add(ruler());
        }
        return layoutLine;
    }

    public View GetLine(string left, Color leftColor, string right, Color rightColor, int id, bool underline)
    {
        StackLayout layoutLine = new StackLayout() { Orientation = StackOrientation.Vertical };
        Grid grid = new Grid()
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };
        Label labelLeft = new Label() { TextColor = leftColor, Text = left, FontSize = fontsize, HorizontalOptions = LayoutOptions.Start };
        grid.Children.Add(labelLeft);
        Grid.SetColumn(labelLeft, 0);

        Label labelRight = new Label() { TextColor = rightColor, Text = right, FontSize = fontsize, HorizontalOptions = LayoutOptions.End };
        grid.Children.Add(labelRight);
        Grid.SetColumn(labelRight, 1);

        layoutLine.Children.Add(grid);
        if (underline)
        {
            layoutLine.Children.Add(ruler());
        }
        return layoutLine;
    }

    /// <summary>
    /// One drug with its dose for kg. A faveId of 0 or more is the favourite row's database id,
    /// and tapping the line then offers to remove it; otherwise it offers to add the drug.
    /// </summary>
    public View GetDrugLine(Drug drug, int faveId = -1)
    {
        DrugProperties drugProperties = DrugData.DrugInformation[drug];
        Color color = drugProperties.GetColor();
        View line = GetLine(drugProperties.DisplayName + " " + drugProperties.Route, color, GetDose(drugProperties), color, faveId, false);
        line.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(async () =>
            {
                string option = faveId >= 0 ? "Remove from Favorites" : "Add to Favorites";
                var sheet = new CustomActionSheetModalPage(drugProperties.DisplayName, drugProperties.AdditionalInfo, new[] { option }, color);
                sheet.OptionSelected += async (s) =>
                {
                    if (faveId >= 0)
                        await dbc.DeleteFavorite(faveId);
                    else
                        await dbc.InsertFavorite((int)drug);
                    await reloadFavorites();
                };
                await Navigation.PushModalAsync(sheet);
            })
        });
        return line;
    }

    /// <summary>
    /// Per kg doses are multiplied by kg and capped at MaxDose where IsMax is set, and a "/kg" rate
    /// becomes the rate for this patient; NotPerKg doses and the inhalational agents' MAC are shown
    /// as stored. Example: Fentanyl 1 to 2 mCg/kg at 20 kg gives "20-40 mCg".
    /// </summary>
    string GetDose(DrugProperties drugProperties)
    {
        double low = drugProperties.LowDose, high = drugProperties.HighDose;
        string units = drugProperties.Units;
        if (!drugProperties.NotPerKg && drugProperties.Route != "Inhalation")
        {
            low = scale(low, drugProperties);
            high = scale(high, drugProperties);
            units = units.Replace("/kg", "");
        }
        string dose = high > low ? low + "-" + high : low.ToString();
        return (dose + " " + units).Trim();
    }

    double scale(double dose, DrugProperties drugProperties)
    {
        double value = dose * kg;
        if (drugProperties.IsMax && value > drugProperties.MaxDose)
            value = drugProperties.MaxDose;
        // Rounded to three decimal places, as the opioid converter rounds.
        return Math.Round(value * 1000) / 1000;
    }

    public View ruler()
    {
        return new BoxView { Color = Colors.DarkGray, HeightRequest = 1 };
    }
}
