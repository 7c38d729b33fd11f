/*
 * Runs at most one installation operation at a time and lets callers cancel it or shut the session
 * down for good. RunAsync hands the operation to CompleteAsync without awaiting it, while Cancel
 * and StopAsync reach the same CancellationTokenSource through _sync. CompleteAsync clears the
 * shared state under that lock before it publishes the outcome, so a caller awaiting StopAsync
 * resumes only after that cleanup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gml.Launcher.Core.Services;

/// <summary>
/// Владелец операции установки: старт, отмена и остановка синхронизированы одним объектом блокировки.
/// </summary>
internal sealed class InstallationSession
{
    private readonly object _sync = new();
    private CancellationTokenSource? _cancellation;
    private Task? _active;
    /// <summary>
    /// Once StopAsync sets this flag it is never cleared, so RunAsync refuses every later start.
    /// </summary>
    private bool _stopping;

    /// <summary>
    /// Запускает операцию, если другая не идёт и остановка не начата; иначе сразу возвращает завершённую задачу.
    /// </summary>
    public Task RunAsync(Func<CancellationToken, Task> operation)
    {
        CancellationTokenSource cancellation;
        TaskCompletionSource completion;
        TaskCompletionSource finished;

        lock (_sync)
        {
            // A rejected start returns an already completed task, so the caller cannot tell it
            // apart from a finished run.
            if (_stopping || _active is not null)
            {
                return Task.CompletedTask;
            }

            cancellation = _cancellation = new CancellationTokenSource();
            // Asynchronous continuations keep awaiting code from running inline inside
            // CompleteAsync while it is still completing its tasks.
            completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _active = finished.Task;
        }

        _ = CompleteAsync(operation, cancellation, completion, finished);
        return completion.Task;
    }

    public void Cancel()
    {
        lock (_sync)
        {
            _cancellation?.Cancel();
        }
    }

    /// <summary>
    /// Выключает повторный старт и ждет готовность catch/finally текущей операции. Токен при этом освобождается
    /// ровно один раз.
    /// </summary>
    public Task StopAsync()
    {
        lock (_sync)
        {
            _stopping = true;
            _cancellation?.Cancel();
            return _active ?? Task.CompletedTask;
        }
    }

    private async Task CompleteAsync(
        Func<CancellationToken, Task> operation,
        CancellationTokenSource cancellation,
        TaskCompletionSource completion,
        TaskCompletionSource finished)
    {
        Exception? error = null;
        try
        {
            await operation(cancellation.Token).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            error = ex;
        }
        finally
        {
            lock (_sync)
            {
                _cancellation = null;
                _active = null;
                // Disposed inside the lock so that Cancel and StopAsync see either the live source
                // or null, never a disposed one.
                cancellation.Dispose();
            }
        }

        if (error is null)
        {
            completion.SetResult();
        }
        else
        {
            completion.SetException(error);
        }

        finished.SetResult();
    }
}
