/*
 * Steps the Settings page's font size past both bounds. It checks that the saved preference, the
 * static MainPage.fontsize and the labels on both pages all follow the change.
 */
using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class SettingsTests
{
    [Fact]
    public void TheFontSizeStaysWithinFourToTwentyTwoAndReachesTheHomePage() => Run(async phone =>
    {
        Page page = await Open(phone, AppShell.settingstbi);
        // Ten taps are meant to run past the upper bound, so the value shows the clamp at 22.
        for (int i = 0; i < 10; i++)
            Tap(Button(page, "Font Size +"));
        Assert.Equal(22, Preferences.Get("fontsize1", 0));
        Assert.Equal(22, MainPage.fontsize);
        // The Settings page's own Fentanyl IV sample label takes the new size straight away.
        Assert.Equal(22, All(page).OfType<Label>().First(label => label.Text == "Fentanyl IV").FontSize);
        // Twenty taps go below the lower bound, so the value is held at 4.
        for (int i = 0; i < 20; i++)
            Tap(Button(page, "Font Size -"));
        Assert.Equal(4, Preferences.Get("fontsize1", 0));
        Assert.Equal(4, MainPage.fontsize);

        phone.Shell.SendBackButtonPressed();
        await Settle();
        Assert.Equal(4, All(phone.CurrentPage()).OfType<Label>().First(label => label.Text == "Fentanyl IV").FontSize);
        // The size is static and tests share one process, so it is put back before the next test.
        MainPage.fontsize = 14;
        // The Settings page that was left no longer answers the shared back button.
        Assert.True(await OneBackTapPopsOnePage(phone));
    });
}
