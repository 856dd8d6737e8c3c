/*
 * Three Button subclasses: a plain one, a countdown timer and a count-up timer. Each timer starts
 * on a click and then drives itself through an async loop that waits 50 ms per tick on a
 * cancellation token, rewrites its own Text as mm:ss and, when App.audioSwitch is on, speaks
 * messages through TextToSpeech. Pausing a countdown, or stopping either timer, cancels that
 * token; the wait then throws TaskCanceledException, and the loop's finally re-enables the button
 * and disposes the source. Timers add themselves to App.ActiveCountdownButtons or
 * App.ActiveCountupButtons on start and remove themselves on stop.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace AnesthesiaCrossPlatform
{
    /// <summary>
    /// Adds nothing to Button; only its type sets such buttons apart.
    /// </summary>
    public class CodeButton : Button
    {
        public CodeButton()
        {

        }

    }

    /// <summary>
    /// Counts down from a fixed duration, read from the wall clock rather than by counting ticks,
    /// and can pause and resume while keeping the time left.
    /// </summary>
    public class CountdownButton : Button
    {
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The moment the running span is measured from; on resume it is shifted back so that the
        /// remaining time carries over.
        /// </summary>
        private DateTime _startTime;
        private TimeSpan _countdownDuration;
        /// <summary>
        /// Time left as of the last tick or pause. StartCountdown uses it to rebuild _startTime
        /// after a pause, and StopCountdown resets it to the full duration.
        /// </summary>
        private TimeSpan _remainingDuration;
        public string InitialText;
        private string _finishedText;
        public string _pausedText;
        public bool Paused = false;
        public int _beforefinsecs;
        public string _beforefinmsg;
        private bool Added;

        public bool IsRunning { get; private set; }

        public TimeSpan RemainingTime
        {
            // Goes negative once the duration has passed; the loop treats zero or less as
            // finished.
            get { return _countdownDuration - (DateTime.Now - _startTime); }
        }
        public DateTime StartTime
        {
            get { return _startTime; }
        }

        /// <summary>
        /// A beforefinishsecs of -1 turns off the spoken warning. A null pausedText keeps the
        /// button disabled while it runs, so a click cannot pause it.
        /// </summary>
        public CountdownButton(string initialText, int countdownSeconds, string finishedText, int beforefinishsecs=-1, string beforefinishmsg="", string pausedText=null)
        {
            InitialText = initialText;
            _countdownDuration = TimeSpan.FromSeconds(countdownSeconds);
            _finishedText = finishedText;
            _beforefinsecs = beforefinishsecs;
            _beforefinmsg = beforefinishmsg;
            _pausedText = pausedText;
            Text = InitialText;
            Clicked += OnButtonClicked;
        }

        /// <summary>
        /// A click while running sets Paused before pausing, so the next start resumes from the
        /// saved time instead of restarting.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (IsRunning) {
                Paused = true;
                PauseCountdown();
            }
            else{
                StartCountdown();
            }

        }

        public void StartCountdown()
        {
            // Registers with App.ActiveCountdownButtons once per run; StopCountdown removes it and
            // clears Added, so a later start adds it again.
            if (!Added)
            {
                App.ActiveCountdownButtons.Add(this);
                Added = true;
            }
            IsRunning = true;
            if (Paused)
            {
                Paused = false;
                // Example: a 60 s countdown paused with 45 s left sets _startTime to 15 s ago, so
                // RemainingTime reads 45 s again.
                _startTime = DateTime.Now - (_countdownDuration - _remainingDuration);
            }
            else
            {
                _startTime = DateTime.Now;
            }
            // With a paused text the button stays enabled, so a later click can pause it; without
            // one it stays disabled until the loop ends.
            if (_pausedText != null)
            {
                Text = _remainingDuration.ToString("mm\\:ss");
            }
            else
            {
                IsEnabled = false;
                Text = RemainingTime.ToString("mm\\:ss");
            }

            // A fresh source is needed for each run, since the previous loop's finally disposes
            // its own.
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateCountdown();
        }

        /// <summary>
        /// Runs fire-and-forget; every exit path goes through finally, which marks the button
        /// stopped and enabled again.
        /// </summary>
        private async void UpdateCountdown()
        {
            try
            {
                bool warned = false;
                while (RemainingTime.TotalSeconds > 0)
                {
                    // Cancelling the token makes this wait throw TaskCanceledException, which ends
                    // the loop without the finish message.
                    await Task.Delay(50, _cancellationTokenSource.Token);
                    // The mm\:ss format shows only the minutes component, so a span of an hour or
                    // more leaves out its hours.
                    Text = RemainingTime.ToString(@"mm\:ss");
                    _remainingDuration = RemainingTime;
                    // Floor of seconds matches for the whole second, so warned keeps a warning that
                    // is spoken before that second ends from being spoken again; a negative default
                    // of -1 never matches inside the loop.
                    if (!warned && Math.Floor(RemainingTime.TotalSeconds) == _beforefinsecs && App.audioSwitch.IsToggled)
                    {
                        // The loop waits for the speech to finish; the display catches up on the
                        // next tick because the time is read from the clock.
                        await TextToSpeech.SpeakAsync(_beforefinmsg);
                        warned = true;
                    }
                }
                    
                // Reached only when time runs out, not after a pause or a stop.
                Text = InitialText;
                if (App.audioSwitch.IsToggled)
                {
                    await TextToSpeech.SpeakAsync(_finishedText);
                }

            }
            catch (TaskCanceledException)
            {
                // The task was canceled, do nothing
            }
            finally
            {
                IsRunning = false;
                IsEnabled = true;
                _cancellationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// Restarts the countdown with a new duration immediately, with a fresh token source as
        /// StartCountdown makes, since the last one may be disposed or not made yet.
        /// </summary>
        public void ResetCountdown(int countdownSeconds)
        {
            _countdownDuration = TimeSpan.FromSeconds(countdownSeconds);
            _remainingDuration = _countdownDuration;
            _startTime = DateTime.Now;
            IsRunning = true;
            IsEnabled = false;
            _cancellationTokenSource = new CancellationTokenSource();
            UpdateCountdown();
        }
        public void PauseCountdown()
        {
            IsRunning = false;
            _cancellationTokenSource?.Cancel();
            // Read after the cancel so the saved value matches the moment of pausing; the loop's
            // finally then re-enables the button.
            _remainingDuration = RemainingTime;
            Text = _pausedText;
        }
        public void StopCountdown()
        {
            // Clears Added so the next start registers again, and clears Paused so that start
            // begins from the full duration.
            App.ActiveCountdownButtons.Remove(this);
            Added = false;
            IsRunning = false;
            Paused = false;
            try
            {
                // The loop's finally may already have disposed this source, in which case Cancel
                // throws ObjectDisposedException, which the catch absorbs.
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception) { };
            Text = InitialText;
            IsEnabled = true;
            _remainingDuration = _countdownDuration;
        }
    }

    /// <summary>
    /// Counts up from zero and speaks each scheduled message once its time is reached. Pausing
    /// leaves the loop running and only freezes the elapsed time.
    /// </summary>
    public class CountupButton : Button
    {
        private CancellationTokenSource _cancellationTokenSource;
        private DateTime _startTime;
        private bool Added;
        public string InitialText;
        public bool ClickedAlready = false;
        private string _beforeTimer;
        private string _afterTimer;
        private bool _isPaused;
        public List<(TimeSpan, string)> _announcements;
        private Grid _grid;
        /// <summary>
        /// Time from finished running segments; while not paused, the current segment since
        /// _startTime is added on top.
        /// </summary>
        private TimeSpan _totalElapsedTime = TimeSpan.Zero;

        public bool IsRunning { get; private set; }

        public TimeSpan ElapsedTime
        {
            // Example: 30 s of running followed by a pause gives a total of 30 s; 10 s after
            // resuming, this returns 40 s.
            get { return _isPaused? _totalElapsedTime : (_totalElapsedTime + (DateTime.Now - _startTime)); }

        }
        public DateTime StartTime
        {
            get { return _startTime; }
        }


        /// <summary>
        /// The caller's list is sorted in place, by time and then by message, because the loop
        /// walks it in order by index.
        /// </summary>
        public CountupButton(string initialText, List<(TimeSpan, string)> announcements, Grid grid, string beforeTimer="", string afterTimer="")
        {
            InitialText = initialText;
            _announcements = announcements;
            _grid = grid;
            _announcements.Sort();
            _beforeTimer = beforeTimer;
            _afterTimer = afterTimer;
            Text = InitialText;
            Clicked += OnButtonClicked;
        }

        /// <summary>
        /// Clicks cycle through start, pause, resume, pause and so on; only StopCountup returns the
        /// button to the not-running state.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (IsRunning)
            {
                if (_isPaused)
                {
                    ResumeCountup();
                }
                else
                {
                    PauseCountup();
                }  
            }
            else
            {
                StartCountup();
            }
        }

        public void StartCountup()
        {
            if (!Added)
            {
                App.ActiveCountupButtons.Add(this);
                Added = true;
            }

            IsRunning = true;
            _isPaused = false;
            // _totalElapsedTime is cleared only in StopCountup, so a start that follows a stop
            // counts from zero.
            _startTime = DateTime.Now;
            Text = $"{_beforeTimer} {ElapsedTime.ToString("mm\\:ss")} {_afterTimer}";
            UpdateCountup();
        }

        private async void UpdateCountup()
        {
            // The source is made here for each loop and disposed by that same loop's finally.
            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Local to this run, so every new start announces from the first entry again.
                int nextAnnouncementIndex = 0;

                while (IsRunning)
                {
                    if (_isPaused)
                    {
                        // If paused, just update the button text without checking for announcements;
                        // a stop cancels this wait too, so no tick overwrites the restored label.
                        await Task.Delay(50, _cancellationTokenSource.Token);
                        Text = $"Paused @ {ElapsedTime.ToString(@"mm\:ss")}";
                    }
                    else
                    {
                        await Task.Delay(50, _cancellationTokenSource.Token);
                        Text = $"{_beforeTimer} {ElapsedTime.ToString(@"mm\:ss")} {_afterTimer}";

                        // At most one announcement is made per tick; if several times have passed,
                        // they are spoken on successive ticks in order.
                        if (nextAnnouncementIndex < _announcements.Count && ElapsedTime >= _announcements[nextAnnouncementIndex].Item1)
                        {
                            if (App.audioSwitch.IsToggled)
                            {
                                await TextToSpeech.SpeakAsync(_announcements[nextAnnouncementIndex].Item2);
                            }
                            nextAnnouncementIndex++;
                        }
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // The task was canceled, do nothing
            }
            finally
            {

                IsEnabled = true;
                _cancellationTokenSource.Dispose();
            }
        }


        public void PauseCountup()
        {
            _isPaused = true;
            // Folds the running segment into the total so ElapsedTime stays fixed while paused.
            _totalElapsedTime += DateTime.Now - _startTime;
        }
        public void ResumeCountup()
        {
            _isPaused = false;
            // Restarts the segment clock, so the paused gap is never added to the total.
            _startTime = DateTime.Now;
            Text = $"{_beforeTimer} {ElapsedTime.ToString("mm\\:ss")} {_afterTimer}";
        }
        public void StopCountup()
        {
            App.ActiveCountupButtons.Remove(this);
            Added = false;
            // Clearing IsRunning together with the cancel ends the loop, paused or not; the
            // elapsed total goes back to zero.
            IsRunning = false;
            _isPaused = false;
            _totalElapsedTime = TimeSpan.Zero;
            try
            {
                _cancellationTokenSource?.Cancel();
            }
            catch (Exception) { };
            Text = InitialText;
        }
    }
}
