// Stands in for the phone's screen and touch: prints what the current page shows, numbering what
// can be used, and carries out the user's commands on those numbers.
using System.Text;
using Microsoft.Maui.Controls.Internals;

namespace StandInPhone;

public class Screen
{
    readonly Phone phone;
    readonly List<object> numbered = new List<object>();
    StringBuilder text;

    public Screen(Phone phone) => this.phone = phone;

    public string Print()
    {
        numbered.Clear();
        text = new StringBuilder();
        Page page = phone.CurrentPage();
        text.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
        // A modal page covers the Shell and its toolbar.
        IEnumerable<ToolbarItem> toolbar = phone.Shell.Navigation.ModalStack.Count == 0 ? phone.Shell.ToolbarItems.Concat(page.ToolbarItems) : page.ToolbarItems;
        foreach (ToolbarItem item in toolbar)
            Add(item, "toolbar " + item.Text + State(item.IsEnabled));
        Walk(page);
        AlertArguments alert = phone.Alert;
        if (alert != null)
            text.AppendLine($"ALERT {alert.Title}: {alert.Message} [{alert.Accept} | {alert.Cancel}]");
        return text.ToString();
    }

    /// <summary>
    /// Carries out one command; returns a line saying what is wrong, or null when it was done.
    /// </summary>
    public string Do(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "empty command";
        string command = words[0];
        if (phone.Alert != null && command != "yes" && command != "no" && command != "show")
            return "an alert is open: answer yes or no";
        switch (command)
        {
            case "show":
                return null;
            case "back":
                phone.Shell.SendBackButtonPressed();
                return null;
            case "yes":
            case "no":
                if (phone.Alert == null)
                    return "no alert is open";
                phone.Answer(command == "yes");
                return null;
            case "tap":
            case "toggle":
                if (words.Length != 2)
                    return $"usage: {command} N";
                break;
            case "type":
                if (words.Length < 2)
                    return "usage: type N text";
                break;
            case "pick":
            case "slide":
                if (words.Length != 3 || !double.TryParse(words[2], out _))
                    return $"usage: {command} N number";
                break;
            default:
                return "unknown command: " + command;
        }
        if (!int.TryParse(words[1], out int n) || n < 1 || n > numbered.Count)
            return "no item " + words[1];
        object target = numbered[n - 1];
        string value = words.Length == 3 ? words[2] : "";
        switch (command, target)
        {
            case ("tap", Button button):
                ((IButtonController)button).SendClicked();
                return null;
            case ("tap", ToolbarItem item):
                if (item.IsEnabled)
                    ((IMenuItemController)item).Activate();
                return null;
            case ("tap", (ListView list, object selected)):
                // Setting SelectedItem raises ItemSelected but not ItemTapped, which a real tap on
                // a list row on a phone also raises.
                list.SelectedItem = selected;
                return null;
            case ("tap", View view) when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                // Only the first tap recognizer's Command runs here. A tap on a phone also raises
                // each recognizer's Tapped event, which this stub never raises.
                TapGestureRecognizer tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                tap.Command?.Execute(tap.CommandParameter);
                return null;
            case ("type", Entry entry):
                entry.Text = value;
                return null;
            case ("type", SearchBar search):
                search.Text = value;
                return null;
            case ("pick", Picker picker):
                if (!int.TryParse(value, out int index) || index < -1 || index >= picker.Items.Count)
                    return "no such choice: " + value;
                picker.SelectedIndex = index;
                return null;
            case ("slide", Slider slider):
                slider.Value = double.Parse(value);
                return null;
            case ("toggle", Switch toggle):
                toggle.IsToggled = !toggle.IsToggled;
                return null;
        }
        return $"item {n} cannot take {command}";
    }

    void Walk(Element element)
    {
        if (element is VisualElement visual && !visual.IsVisible)
            return;
        switch (element)
        {
            case Button button:
                Add(button, $"button '{button.Text}'" + State(button.IsEnabled));
                return;
            case Entry entry:
                Add(entry, $"entry '{entry.Text}'");
                return;
            case SearchBar search:
                Add(search, $"search bar '{search.Text}' ({search.Placeholder})");
                return;
            case Picker picker:
                Add(picker, $"picker '{picker.Title}': " + string.Join(", ", picker.Items.Select((item, i) => $"{i} {item}"))
                    + (picker.SelectedIndex >= 0 ? " -> " + picker.Items[picker.SelectedIndex] : " -> none"));
                return;
            case Slider slider:
                Add(slider, $"slider {slider.Value} ({slider.Minimum} to {slider.Maximum})");
                return;
            case Switch toggle:
                Add(toggle, "switch " + (toggle.IsToggled ? "on" : "off"));
                return;
            case ListView list:
                foreach (object item in list.ItemsSource ?? Array.Empty<object>())
                {
                    var cell = (TextCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = item;
                    Add((list, item), "item " + cell.Text);
                }
                return;
            case Image image:
                text.AppendLine("(image " + image.Source + ")");
                return;
            case BoxView:
                return;
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                Add(view, "tap: " + string.Join(" | ", Labels(view).Select(label => label.Text)) + Size(Labels(view).FirstOrDefault()));
                return;
            case Label label:
                text.AppendLine((label.Text ?? "").TrimEnd('\n') + Size(label));
                return;
        }
        foreach (Element child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            Walk(child);
    }

    static IEnumerable<Label> Labels(Element element) => element is Label label
        ? new[] { label }
        : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(Labels);

    /// <summary>
    /// Text at other than the phone's usual size (unset, or 14) says its size.
    /// </summary>
    static string Size(Label label) => label == null || label.FontSize <= 0 || label.FontSize == 14 ? "" : $" (size {label.FontSize})";

    static string State(bool enabled) => enabled ? " (enabled)" : " (disabled)";

    void Add(object item, string description)
    {
        numbered.Add(item);
        text.AppendLine($"[{numbered.Count}] {description}");
    }
}
