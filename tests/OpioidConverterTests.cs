/*
 * Opens the opioid converter and reads its result label, the sibling right after the reduction
 * slider. The test checks the message shown when no agent is chosen. It then checks converted
 * doses at the default and a 50% reduction, and the message shown for empty or non-numeric
 * quantities.
 */
using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class OpioidConverterTests
{
    [Fact]
    public void TheTableConvertsTheDoseLessTheReduction() => Run(async phone =>
    {
        Page page = await Open(phone, AppShell.opioidtbi);
        Entry quantity = All(page).OfType<Entry>().Single();
        Picker agent = All(page).OfType<Picker>().Single();
        Slider slider = All(page).OfType<Slider>().Single();
        var layout = (StackLayout)slider.Parent;
        // The result label is found only by its position next to the slider.
        var result = (Label)layout.Children[layout.Children.IndexOf(slider) + 1];

        quantity.Text = "10";
        Assert.Equal("\nOpioid must be specified.\n", result.Text);
        agent.SelectedIndex = agent.Items.IndexOf("Morphine IM/IV/SC");
        // 10 mg morphine (table value 10) maps to 20 mg oxycodone (20). 15 and 7.5 both come from
        // 0.75 of the full amount, so the default reduction is 25%.
        Assert.Contains("\n15 mg Oxycodone PO (20)\n", result.Text);
        Assert.Contains("\n7.5 mg Morphine IM/IV/SC (10)\n", result.Text);

        slider.Value = 50;
        // At 50% the oxycodone dose becomes 20 × 0.5 = 10 mg.
        Assert.Contains("\n10 mg Oxycodone PO (20)\n", result.Text);
        Assert.Contains("mg     50% reduction", Texts(page));

        foreach (string wrong in new[] { "", "ten" })
        {
            quantity.Text = wrong;
            Assert.Equal("\nQuantity needs to be specified.\n", result.Text);
        }
    });
}
