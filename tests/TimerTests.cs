using AnesthesiaCrossPlatform;
using static Tests.OnPhone;

namespace Tests;

public class TimerTests
{
    [Fact]
    public void ACountdownPausesResumesWithItsRemainderAndStopsToTheStart() => Run(async phone =>
    {
        var button = new CountdownButton("Go", 60, "Done", -1, "", "Paused");
        Tap(button);
        await Task.Delay(1000);
        Tap(button);
        Assert.False(button.IsRunning);
        Assert.Equal("Paused", button.Text);
        await Task.Delay(2000);
        Tap(button);
        Assert.True(button.IsRunning);
        Assert.InRange(button.RemainingTime.TotalSeconds, 58.2, 59.1);

        button.StopCountdown();
        Assert.False(button.IsRunning);
        Assert.Equal("Go", button.Text);
        Tap(button);
        Assert.InRange(button.RemainingTime.TotalSeconds, 59.5, 60);
        button.StopCountdown();
    });

    [Fact]
    public void ACountupKeepsItsTimeOverAPause() => Run(async phone =>
    {
        var button = new CountupButton("Go", new List<(TimeSpan, string)>(), new Grid());
        Tap(button);
        await Task.Delay(1200);
        Tap(button);
        TimeSpan paused = button.ElapsedTime;
        await Task.Delay(1000);
        Assert.Equal(paused, button.ElapsedTime);
        Assert.Equal("Paused @ 00:01", button.Text);

        Tap(button);
        await Task.Delay(500);
        Assert.InRange((button.ElapsedTime - paused).TotalSeconds, 0.4, 0.9);
        button.StopCountup();
    });

    [Fact]
    public void CuesAreSpokenWhenTheirTimeComesAndOnlyWithSpeechCuesOn() => Run(async phone =>
    {
        TextWriter console = Console.Out;
        var spoken = new StringWriter();
        Console.SetOut(spoken);
        try
        {
            foreach (bool speechCues in new[] { true, false })
            {
                App.audioSwitch.IsToggled = speechCues;
                var countup = new CountupButton("Go", new List<(TimeSpan, string)> { (TimeSpan.FromSeconds(1), "One second.") }, new Grid());
                var countdown = new CountdownButton("Go", 3, "Done.", 1, "One second is left now.");
                Tap(countup);
                Tap(countdown);
                await Task.Delay(700);
                Assert.Equal("", spoken.ToString());
                await Task.Delay(3000);
                string[] expected = speechCues ? new[] { "(speaks) Done.", "(speaks) One second is left now.", "(speaks) One second." } : new string[0];
                Assert.Equal(expected, spoken.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Order());
                countup.StopCountup();
                spoken.GetStringBuilder().Clear();
            }
        }
        finally
        {
            Console.SetOut(console);
        }
    });
}
