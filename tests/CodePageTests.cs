using AnesthesiaCrossPlatform;
using AnesthesiaCrossPlatform.Resources.Strings;
using static Tests.OnPhone;

namespace Tests;

public class CodePageTests
{
    /// <summary>
    /// Single throws if no label, or more than one, has size 9, so another label at that size would
    /// break every log test.
    /// </summary>
    static Label Log(Page code) => All(code).OfType<Label>().Single(label => label.FontSize == 9);

    [Fact]
    public void EventsAreLoggedNewestFirstAndKeptBelowTheNextPagesHeader() => Run(async phone =>
    {
        Page code = await Open(phone, AppShell.codetbi);
        Tap(Button(code, "Shock"));
        Tap(Button(code, "ROSC"));
        string log = Log(code).Text;
        // The newer event comes first, so 'ROSC' has the lower index.
        Assert.True(log.IndexOf("'ROSC'") < log.IndexOf("'Shock'"));
        Assert.Equal(log, Preferences.Get("eventlog", ""));

        // A new page builds its log from the saved preference: its own header first, then the old
        // log at the end.
        string nextLog = Log(new CodePage()).Text;
        Assert.StartsWith("\nEvent Log:", nextLog);
        Assert.EndsWith(log, nextLog);
    });

    [Fact]
    public void EachTabShowsItsViewAloneAndDisablesItsButton() => Run(async phone =>
    {
        Page code = await Open(phone, AppShell.codetbi);
        var tabs = new (string button, string shows)[]
        {
            ("PEA/Asys", AppResources.PEAAsystole), ("VF/Unst VT", AppResources.VFUnstVT), ("BradyTachy", AppResources.BradyTachy),
            ("Links", "PALS Main Reference"), ("Meds", AppResources.EmergencyDrugs),
            ("H & T", AppResources.ReversibleCausesCardiacArrest), ("POCUS", AppResources.POCUS)
        };
        foreach (var tab in tabs)
        {
            Tap(Button(code, tab.button));
            foreach (var other in tabs)
            {
                // Each tab's view is found by its heading label. Only the tapped tab's view is
                // shown, and only its button is disabled.
                Assert.Equal(other == tab, Shown(All(code).OfType<Label>().First(label => label.Text == other.shows)));
                Assert.Equal(other != tab, Button(code, other.button).IsEnabled);
            }
            Assert.True(Shown(Log(code)));
        }
    });

    [Fact]
    public void TheWeightTypedThereChangesTheEmergencyDoses() => Run(async phone =>
    {
        Page code = await Open(phone, AppShell.codetbi);
        Entry weight = All(code).OfType<Entry>().Single();
        weight.Text = "40";
        Assert.Equal("150 mg", Dose(code, "Amiodarone IV"));
        weight.Text = "10";
        Assert.Equal("50 mg", Dose(code, "Amiodarone IV"));
        All(code).OfType<Picker>().Single().SelectedIndex = 0;
        // The expected values work out as follows. 10 kg gives 50 mg, which is 5 mg/kg. 40 kg
        // gives 150 rather than 200, so the dose is capped. Picking index 0 means pounds, so 10 lb
        // is 4.545 kg, and 5 mg/kg of that is 22.727 mg.
        Assert.Equal("22.727 mg", Dose(code, "Amiodarone IV"));
    });

    [Fact]
    public void TheLogIsClearedOnlyAfterYes() => Run(async phone =>
    {
        Page code = await Open(phone, AppShell.codetbi);
        Tap(Button(code, "Shock"));
        Tap(Button(code, "❌"));
        await Settle();
        Assert.Equal("Confirm", phone.Alert.Title);
        // Answering no to the Confirm alert must leave the log as it was.
        phone.Answer(false);
        await Settle();
        Assert.Contains("'Shock'", Log(code).Text);

        Tap(Button(code, "❌"));
        await Settle();
        phone.Answer(true);
        await Settle();
        Assert.StartsWith("\nEvent Log:", Log(code).Text);
        Assert.DoesNotContain("'Shock'", Log(code).Text);
        Assert.Equal(Log(code).Text, Preferences.Get("eventlog", ""));
    });

    [Fact]
    public void BackAsksFirstOnlyWhileACountdownRuns() => Run(async phone =>
    {
        Page code = await Open(phone, AppShell.codetbi);
        var cpr = (CountdownButton)Button(code, "StartCPR");
        Tap(cpr);
        // While the CPR countdown runs, back raises an alert whose cancel keeps the page and whose
        // accept leaves it.
        phone.Shell.SendBackButtonPressed();
        await Settle();
        Assert.Equal("Stay on the Page", phone.Alert.Cancel);
        phone.Answer(false);
        await Settle();
        Assert.Same(code, phone.CurrentPage());

        phone.Shell.SendBackButtonPressed();
        await Settle();
        Assert.Equal("Exit the Page", phone.Alert.Accept);
        phone.Answer(true);
        await Settle();
        Assert.IsType<MainPage>(phone.CurrentPage());
        cpr.StopCountdown();

        // A fresh Code page with no countdown running leaves at once on back, without an alert.
        await Open(phone, AppShell.codetbi);
        phone.Shell.SendBackButtonPressed();
        await Settle();
        Assert.Null(phone.Alert);
        Assert.IsType<MainPage>(phone.CurrentPage());
        // The Code pages that were left no longer answer the shared back button.
        Assert.True(await OneBackTapPopsOnePage(phone));
    });
}
