/*
 * Turns a press-and-hold on a WPF element into an awaitable result. Hold starts a dispatcher timer
 * for the given duration and listens for mouse-up on the element. A release before the timer fires
 * completes the task with false. If the timer fires first, the task completes with true unless
 * cntArchive's static scroll flag is set.
 */
namespace Cyrinor.controls
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    internal static class Touch
    {
        /// <summary>
        /// Waits until the element has been held pressed for the given duration
        /// </summary>
        /// <returns>true when held for the whole duration without scrolling</returns>
        public static Task<bool> Hold(this FrameworkElement element, TimeSpan duration)
        {
            DispatcherTimer timer = new DispatcherTimer();
            TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();
            timer.Interval = duration;

            MouseButtonEventHandler touchUpHandler = (sender, e) =>
            {
                timer.Stop();
                // SetResult throws on a task that is already completed, so this check stops a
                // later release from completing it twice.
                if (!task.Task.IsCompleted)
                {
                    task.SetResult(false);
                }
            };
            element.PreviewMouseUp += touchUpHandler;

            timer.Tick += (sender, e) =>
            {
                element.PreviewMouseUp -= touchUpHandler;
                timer.Stop();
                task.SetResult(!cntArchive.isScrollChanged);
            };
            timer.Start();
            return task.Task;
        }
    }
}
