/*
 * Runs a delegate on a new single-threaded-apartment thread and exposes its outcome as a task, so
 * code that needs an STA apartment can be awaited from any thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CapCap.Helpers;

public class STATask
{
    public static Task Run<T>(Func<T> function)
    {
        var tcs = new TaskCompletionSource<T>();

        var thread = new Thread(() =>
        {
            try
            {
                // The delegate's result or its exception completes the task, and the thread ends
                // when the delegate returns.
                tcs.SetResult(function());
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }
        });
        // The apartment state has to be set before Start, because it cannot change once the thread
        // runs.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();

        return tcs.Task;
    }

    public static Task Run(Action action)
    {
        return Run(() =>
        {
            action();
            return Task.CompletedTask;
        });
    }
}
