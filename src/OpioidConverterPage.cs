/*
 * Builds, in code, a scrolling page that converts a 24-hour opioid dose into the matching dose of
 * every listed agent. Three inputs feed one output: the entry holds the dose, the picker sets
 * opioidIndex and the slider sets reduction. Each of their change handlers rebuilds the result
 * label by calling GenerateTable, which reads those fields and entry.Text directly. GetOpioids and
 * GetEquivalents are parallel lists: position i in one matches position i in the other, and
 * position 0 is the picker's placeholder.
 */
using Microsoft.Maui.ApplicationModel;


namespace AnesthesiaCrossPlatform;

public class OpioidConverterPage : ContentPage
{
    /// <summary>
    /// Picker position of the source drug; 0 is the placeholder, which GenerateTable treats as no
    /// choice made.
    /// </summary>
    int opioidIndex = 0;
    /// <summary>
    /// Whole-number percentage cut applied to every converted dose; starts at 25 and is kept in
    /// step with the slider.
    /// </summary>
    int reduction = 25;
    Slider slider;
    Picker spinner;
    ScrollView scrollView;
    StackLayout rootLayout;
    Entry entry;
    Label labelResult, labelReduction;

    public OpioidConverterPage()

    {
 
        // Everything stacks vertically inside a scroll view so the long result table and
        // disclaimer can scroll.
        scrollView = new ScrollView();
        rootLayout = new StackLayout { Orientation = StackOrientation.Vertical };
        scrollView.Content = rootLayout;

        Label title = new Label
        {
            FontSize = 24,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Opioid Converter"
        };
        rootLayout.Children.Add(title);
        Label instructions = new Label
        {
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "\nPlease enter the 24 hour total opioid in mg, the agent used, and use the slider to set the dose reduction for incomplete cross tolerance (generally 25-75%):\n"
        };
        rootLayout.Children.Add(instructions);

        StackLayout secondLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
        secondLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;

        // The typed dose is never stored; GenerateTable parses entry.Text afresh on each call.
        entry = new Entry() { WidthRequest = 80, Keyboard = MainPage.whichNumericKeyboard(), HorizontalTextAlignment = TextAlignment.Center };
        entry.TextChanged += Entry_TextChanged;
        secondLayout.Children.Add(entry);

        labelReduction = new Label()
        {
            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = $"mg     {reduction}% reduction"
        };
        secondLayout.Children.Add(labelReduction);

        rootLayout.Children.Add(secondLayout);

        spinner = new Picker { Title = "Select an opioid" };
        // The picker shows the same list GenerateTable indexes, so SelectedIndex lines up with the
        // equivalents table.
        spinner.ItemsSource = GetOpioids();
        spinner.SelectedIndexChanged += Spinner_SelectedIndexChanged;
        rootLayout.Children.Add(spinner);

        Label adjust = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "Dose Reduction Slider"
        };
        rootLayout.Children.Add(adjust);

        // Starts at the reduction field's value so the slider, the reduction label and the first
        // table agree.
        slider = new Slider
        {
            Maximum = 100,
            Minimum = 0,
            Value = reduction
        };
        slider.ValueChanged += Slider_ValueChanged;
        rootLayout.Children.Add(slider);

        // Built while opioidIndex is still 0, so the first text shown is the prompt to choose an
        // opioid.
        labelResult = new Label()
        {

            FontSize = 16,
            HorizontalTextAlignment = TextAlignment.End,
            Text = "\n" + GenerateTable() + "\n"
        };

        rootLayout.Children.Add(labelResult);

        var disclaimer = "There is wide variability in the dose equivalents published, in particular with starred (*) drugs.  When converting opioids the drug dose should always be reduced by 25-50% and titrated to effect, otherwise overdose may result due to incomplete cross-tolerance between opioids.\nMethadone can caue QTc prolongation and conversions are not direct at high doses.\nMeperidine is renally excreted and has a metabolite which can lower the seizure threshold.\nTramadol (not included here) has serotonergic effects.\nCodeine and tramadol carry black box warnings against use in children and breastfeeding women.\nConsultation with a pain specialist is advised.\n\nDisclaimer:  All calculations must be confirmed before use. The author makes no claims of the accuracy of the information contained herein; and these suggested doses are not a substitute for clinical judgement.  Neither Syrodex EvdeVio nor any other party involved in the preparation of this program shall be liable for any special, consequential, or exemplary damages resulting in whole or part from any user's use of or reliance upon this material.  Dose calculations based on information found at http://www.globalrph.com/opioidconverter2.htm and the Johns Hopkins website.  PLEASE READ THE DISCLAIMER CAREFULLY BEFORE USING THIS APP. BY USING THIS APP, YOU AGREE TO BE BOUND BY THE TERMS AND CONDITIONS.  Email questions, comments, concerns to questions@anesthesia-app.example";
        Label labelDisclaimer = new Label
        {
            FontSize = 12,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = disclaimer
        };
        rootLayout.Children.Add(labelDisclaimer);

        Content = scrollView;
    }

    private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        // The cast drops the fraction, so a slider at 37.9 gives a 37% reduction.
        reduction = (int)e.NewValue;
        labelReduction.Text = $"mg     {reduction}% reduction";
        labelResult.Text = "\n" + GenerateTable() + "\n";

    }

    private void Entry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        labelResult.Text = "\n" + GenerateTable() + "\n";

    }

    private void Spinner_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Copied into the field because GenerateTable reads the field, not the picker.
        opioidIndex = spinner.SelectedIndex;

        labelResult.Text = "\n" + GenerateTable() + "\n";
    }



    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

    }

    /// <summary>
    /// Returns either a prompt or a text table with a header and one line per listed drug except
    /// the placeholder, the source drug included. Each dose is dose × (100 − reduction)/100 ×
    /// equivalents[i] / equivalents[source].
    /// </summary>
    string GenerateTable()
    {
 
        string resultsText = "xx mg Drug name (Conversion factor)\n";

        // Checked before any division; equivalents[0] is 0, so dividing by it would give an
        // infinite or NaN ratio instead of an error.
        if (opioidIndex == 0) return "Opioid must be specified.";
        try
        {
            var equivalents = GetEquivalents();
            var opioids = GetOpioids().ToArray();
            for (int i = 1; i < opioids.Length; i++)
            {
                // Parsed inside the loop, so an empty or non-numeric entry returns the prompt on
                // the first pass and no partial table is shown.
                if (float.TryParse(entry.Text, out float dose))
                {
                    // Example: Morphine IM/IV/SC (index 19, value 100) at 10 mg with 25% reduction
                    // gives 0.75 × 10/100 = 0.075, so Oxycodone PO (index 22, value 200) comes out
                    // at 15 mg.
                    float value = ((100 - reduction) / 100f) *
                        (dose / equivalents[opioidIndex]) *
                        equivalents[i];
                    // Rounds to three decimals: 1.23456 becomes 1234.56, rounds to 1235, and
                    // divides back to 1.235.
                    float rounded = (float)(Math.Round(value * 1000)) / 1000;
                    // The bracketed factor is the table value divided by 10, so 200 shows as 20.
                    resultsText += rounded + " mg " + opioids[i] +
                        " (" + (equivalents[i] / 10f) + ")\n";
                }
                else
                    return "Quantity needs to be specified.";
            }

        }
        catch (Exception)
        {
            // Any exception while building the table is reported with the same quantity prompt.
            return "Quantity needs to be specified.";
        }

        return resultsText;
    }
    /// <summary>
    /// Builds one row: a left label in an auto-width column, a cyan right label filling the rest,
    /// and, when underline is set, a dark gray bar 2 units high beneath them.
    /// </summary>
    View GetLine(string left, Color leftColor, string right, string rightLink, int id, bool underline)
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
        Label labelLeft = new Label() { TextColor = leftColor, Text = left, HorizontalOptions = LayoutOptions.Start };

        grid.Children.Add(labelLeft);
        Grid.SetColumn(labelLeft, 0);
        Grid.SetRow(labelLeft, 0);

        Label labelRight = new Label() { Text = right, TextColor = Colors.Cyan, HorizontalOptions = LayoutOptions.End };
        labelRight.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() =>
            {
            })
        });
        grid.Children.Add(labelRight);
        Grid.SetRow(labelRight, 0);

        Grid.SetColumn(labelRight, 1);

        layoutLine.Children.Add(grid);
        if (underline)
        {
            BoxView boxView = new BoxView
            {
                Color = Colors.DarkGray,
                HeightRequest = 2
            };
            layoutLine.Children.Add(boxView);
        }

        return layoutLine;

    }

    /// <summary>
    /// Values line up by position with GetOpioids; both lists hold 25 items and must keep the same
    /// length and order, since GenerateTable indexes both with the same i. Entry 0 belongs to the
    /// placeholder.
    /// </summary>
    public int[] GetEquivalents()
    {
        return
         new[]
        {
                 0,
                 2,
                 2,
                 20,
                 650,
                 1000,
                 650,
                 1,
                 2,
                 300,
                 15,
                 75,
                 20,
                 40,
                 10,
                 750,
                 3000,
                 20,
                 30,
                 100,
                 300,
                 100,
                 200,
                 10,
                 100
        };
    }
    /// <summary>
    /// A new list is built on each call; the first item is the placeholder, which GenerateTable
    /// skips and refuses to convert from.
    /// </summary>
    public List<string> GetOpioids()
    {
        return new List<string>
        {
            "Select an opioid",
            "Buprenorphine IM/IV*",
            "Buprenorphine PO*",
            "Butorphanol IM/IV",
            "Codeine IM/IV/SC",
            "Codeine PO",
            "Dihydrocodeine PO",
            "Fentanyl IM/IV*",
            "Fentanyl Transdermal*",
            "Hydrocodone PO",
            "Hydromorphone IM/IV/SC",
            "Hydromorphone PO",
            "Levorphanol IM/IV/SC",
            "Levorphanol PO acute use",
            "Levorphanol PO chronic use",
            "Meperidine IM/IV/SC",
            "Meperidine PO",
            "Methadone IM/IV/SC chronic user",
            "Methadone PO chronic user",
            "Morphine IM/IV/SC",
            "Morphine PO chronic user",
            "Nalbuphine IM/IV/SC",
            "Oxycodone PO",
            "Oxymorphone IM/IV/SC",
            "Oxymorphone PO"
        };
    }

}
