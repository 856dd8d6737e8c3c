/*
 * Taps CountdownButton and CountupButton and checks their state over real delays. The tests cover
 * pausing and resuming, stopping, resetting, and registration in App's active lists. A last test
 * captures Console.Out to check that spoken cues arrive no earlier than their times, and only
 * while App.audioSwitch is on.
 */
using System.Text;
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
        // The second tap, about 1 s in, pauses the countdown and shows the paused label.
        Tap(button);
        Assert.False(button.IsRunning);
        Assert.Equal("Paused", button.Text);
        await Task.Delay(3000);
        Tap(button);
        Assert.True(button.IsRunning);
        // About 1 s ran and 3 s were paused, so about 59 s remain: paused time is not counted.
        Assert.InRange(button.RemainingTime.TotalSeconds, 57, 59.1);

        // Stopping restores the first label, and the next start begins again from the full 60 s.
        button.StopCountdown();
        Assert.False(button.IsRunning);
        Assert.Equal("Go", button.Text);
        Tap(button);
        Assert.InRange(button.RemainingTime.TotalSeconds, 59.5, 60);
        // A running button is listed in App.ActiveCountdownButtons.
        Assert.Contains(button, App.ActiveCountdownButtons);
        button.StopCountdown();

        // A reset before any start, and one after a run has finished, each run the new duration.
        var reset = new CountdownButton("Go", 60, "Done");
        // Resetting before any start runs the new 1 s duration, which has finished and shows Go
        // again by 2 s.
        reset.ResetCountdown(1);
        await Task.Delay(2000);
        Assert.False(reset.IsRunning);
        Assert.Equal("Go", reset.Text);
        // Resetting after that finished run starts it again, so it is running at 300 ms.
        reset.ResetCountdown(1);
        await Task.Delay(300);
        Assert.True(reset.IsRunning);
        reset.StopCountdown();
    });

    [Fact]
    public void ACountupKeepsItsTimeOverAPause() => Run(async phone =>
    {
        var button = new CountupButton("Go", new List<(TimeSpan, string)>(), new Grid());
        Tap(button);
        await Task.Delay(1200);
        Tap(button);
        // While paused, ElapsedTime is frozen and the label shows it as mm:ss.
        TimeSpan paused = button.ElapsedTime;
        await Task.Delay(1000);
        Assert.Equal(paused, button.ElapsedTime);
        Assert.Equal($"Paused @ {paused:mm\\:ss}", button.Text);

        Tap(button);
        await Task.Delay(500);
        // After resuming, time is added on top of the paused value, not restarted.
        Assert.InRange((button.ElapsedTime - paused).TotalSeconds, 0.4, 1.4);
        button.StopCountup();

        // Started again, and stopped while paused, it shows its first label again.
        await Settle();
        Tap(button);
        Assert.Contains(button, App.ActiveCountupButtons);
        Tap(button);
        await Settle();
        button.StopCountup();
        await Settle();
        Assert.Equal("Go", button.Text);
    });

    /// <summary>
    /// Hears what the stand-in phone speaks, each with the time since listening began.
    /// </summary>
    class Listener : TextWriter
    {
        /// <summary>
        /// Set when the listener is built, so each heard line is timed from just before the buttons
        /// start.
        /// </summary>
        readonly DateTime start = DateTime.Now;
        public readonly List<(TimeSpan at, string said)> Heard = new();
        public override Encoding Encoding => Encoding.UTF8;
        /// <summary>
        /// Records each line with the time since start as it is written.
        /// </summary>
        public override void WriteLine(string value) => Heard.Add((DateTime.Now - start, value));
    }

    [Fact]
    public void CuesAreSpokenWhenTheirTimeComesAndOnlyWithSpeechCuesOn() => Run(async phone =>
    {
        // Maps each expected line to the earliest second it may be heard. The times are only lower
        // bounds.
        var due = new Dictionary<string, double> { ["(speaks) One second."] = 1, ["(speaks) One second is left now."] = 1, ["(speaks) Done."] = 3 };
        TextWriter console = Console.Out;
        try
        {
            foreach (bool speechCues in new[] { true, false })
            {
                // The switch is static and shared, so setting it here governs both new buttons.
                App.audioSwitch.IsToggled = speechCues;
                var listener = new Listener();
                Console.SetOut(listener);
                var countup = new CountupButton("Go", new List<(TimeSpan, string)> { (TimeSpan.FromSeconds(1), "One second.") }, new Grid());
                var countdown = new CountdownButton("Go", 3, "Done.", 1, "One second is left now.");
                Tap(countup);
                Tap(countdown);
                // 4.5 s covers the 3 s countdown and its final cue.
                await Task.Delay(4500);
                countup.StopCountup();
                // Order is ignored. With cues off, nothing may be heard at all.
                Assert.Equal(speechCues ? due.Keys.Order() : new string[0], listener.Heard.Select(heard => heard.said).Order());
                Assert.All(listener.Heard, heard => Assert.True(heard.at.TotalSeconds >= due[heard.said], heard.said + " at " + heard.at));
            }
        }
        finally
        {
            // Console.Out is process-wide, so it is restored even if an assertion fails.
            Console.SetOut(console);
        }
    });
}
