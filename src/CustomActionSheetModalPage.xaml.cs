/// <summary>
/// Builds a modal page in code with a bold title (colored only when a color is given), a subtitle,
/// one button per option and a Close button. Clicking an option raises OptionSelected with its text
/// and disables that button. Option clicks leave the page open, and only Close pops the modal.
/// </summary>
public class CustomActionSheetModalPage : ContentPage
{
    public event Action<string> OptionSelected;
    public CustomActionSheetModalPage(string title, string subtitle, string[] options, Color color = null)
    {
        var stackLayout = new StackLayout() { Padding = 20 };

        // Add title and subtitle labels
        if (color != null)
        {
            stackLayout.Children.Add(new Label { Text = title, FontSize = 20, FontAttributes = FontAttributes.Bold, TextColor = color });
        }
        else
        {
            stackLayout.Children.Add(new Label { Text = title, FontSize = 20, FontAttributes = FontAttributes.Bold });
        }

        stackLayout.Children.Add(new Label { Text = subtitle, FontSize = 16 });

        // Add buttons for each option
        foreach (var option in options)
        {
            var button = new Button() { Text = option };
            // Each foreach iteration gets its own option variable, so every handler reports its
            // own button's text.
            button.Clicked += (s, e) => OnOptionSelected(option, s);
            stackLayout.Children.Add(button);
        }

        // Add close button
        var closeButton = new Button() { Text = "Close" };
        closeButton.Clicked += async (s, e) => await Navigation.PopModalAsync();
        stackLayout.Children.Add(closeButton);

        Content = stackLayout;
    }

    private void OnOptionSelected(string option, object s)
    {
        // Raise OptionSelected event
        OptionSelected?.Invoke(option);

        // Disable button to prevent multiple clicks
        Button button = (Button)s;
        // Only the clicked button is disabled, so each different option can still be raised once.
        button.IsEnabled = false;
    }
}
