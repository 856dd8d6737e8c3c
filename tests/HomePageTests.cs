/*
 * Drives the home page's weight entry and unit picker and reads each dose as the label after the
 * drug's name. The tests check the kg and lb conversion, capped and per-minute doses, fixed doses,
 * and unparsable input. Another test opens each toolbar tool in turn and checks that returning
 * home re-enables the toolbar.
 */
using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class HomePageTests
{
    [Fact]
    public void TheWeightInKgOrLbGivesEachLineItsDose() => Run(async phone =>
    {
        Page home = phone.CurrentPage();
        Entry weight = All(home).OfType<Entry>().Single();
        Picker units = All(home).OfType<Picker>().Single();

        // At 20 kg fentanyl reads 20-40 mCg. After switching to index 0, the pound unit, 44 lb is
        // about 20 kg, so the line must not change.
        weight.Text = "20";
        Assert.Equal("20-40 mCg", Dose(home, "Fentanyl IV"));
        units.SelectedIndex = 0;
        weight.Text = "44";
        Assert.Equal("20-40 mCg", Dose(home, "Fentanyl IV"));
        // The saved weight is the number as typed, not converted to kg. The units default of 1
        // shows that 0 was actually written.
        Assert.Equal(44f, Preferences.Get("weight1", 0f));
        Assert.Equal(0, Preferences.Get("weightunits1", 1));
        await Settle();
    });

    [Fact]
    public void DosesAreCappedRatesMultipliedOutAndFixedDosesShownAsStored() => Run(async phone =>
    {
        Page home = phone.CurrentPage();
        Entry weight = All(home).OfType<Entry>().Single();

        // At 40 kg amiodarone stops at a 150 mg cap.
        weight.Text = "40";
        Assert.Equal("150 mg", Dose(home, "Amiodarone IV"));
        weight.Text = "10";
        // At 10 kg it gives 50 mg, below the cap. Propofol's per-minute rate becomes 10 × 80 to 10
        // × 250.
        Assert.Equal("50 mg", Dose(home, "Amiodarone IV"));
        // Propofol's infusion, 80 to 250 mCg/kg/min.
        Assert.Contains("800-2500 mCg/min", Texts(home));
        // These two lines do not depend on weight and show their stored text.
        Assert.Equal("20-40 units/L", Dose(home, "Oxytocin IV"));
        Assert.Equal("2", Dose(home, "Sevoflurane Inhalation"));

        // Text that does not parse keeps the last doses.
        weight.Text = "1o";
        Assert.Equal("50 mg", Dose(home, "Amiodarone IV"));
        await Settle();
    });

    [Fact]
    public void EveryToolDisablesTheToolbarAndTheHomePageEnablesItAgain() => Run(async phone =>
    {
        // All four tools share the enabled state checked below.
        ToolbarItem[] tools = { AppShell.opioidtbi, AppShell.codetbi, AppShell.syndromestbi, AppShell.settingstbi };
        foreach (ToolbarItem tool in tools)
        {
            Tap(tool);
            await Settle();
            Assert.NotEqual(typeof(MainPage), phone.CurrentPage().GetType());
            // While any tool page is up, every item is disabled, including the one just tapped.
            Assert.All(tools, item => Assert.False(item.IsEnabled));
            // A hardware back press returns to MainPage, which must enable all four again before
            // the next tool is tried.
            phone.Shell.SendBackButtonPressed();
            await Settle();
            Assert.IsType<MainPage>(phone.CurrentPage());
            Assert.All(tools, item => Assert.True(item.IsEnabled));
        }
    });
}
