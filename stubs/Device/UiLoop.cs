// Stands in for the phone's UI thread: work that the app dispatches, and every await that resumes
// on the UI thread, runs here one item at a time, in order.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace StandInPhone;

public class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    Thread thread;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => queue.Add(action));
        return true;
    }

    // The app starts no dispatcher timer.
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

    public IDispatcher GetForCurrentThread() => this;

    public override SynchronizationContext CreateCopy() => this;

    public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

    /// <summary>
    /// Makes the calling thread the UI thread and runs queued work until done() is true or the
    /// time given has passed.
    /// </summary>
    public void Pump(Func<bool> done, TimeSpan max)
    {
        thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && watch.Elapsed < max)
        {
            if (queue.TryTake(out Action action, 10))
                action();
        }
    }

    /// <summary>
    /// Runs work on the UI thread and returns its result once it has finished.
    /// </summary>
    public T Run<T>(Func<Task<T>> work, TimeSpan max)
    {
        Task<T> task = null;
        Dispatch(() => task = work());
        Pump(() => task != null && task.IsCompleted, max);
        if (task == null || !task.IsCompleted)
            throw new TimeoutException("The UI thread did not finish in " + max);
        return task.GetAwaiter().GetResult();
    }
}
