using System;
using System.Collections.Generic;

namespace BRIBEVEL.Kart.Utils
{
    /// <summary>
    /// Countdown over named tasks: once the last pending task is done, the completions run in the
    /// order they were added. Unknown task names are ignored.
    /// </summary>
    public class TaskBarrier
    {
        private readonly HashSet<string> tasks = new HashSet<string>();
        private readonly List<Action> completions = new List<Action>();
        private bool destroyCompletionAfterExecution;
        private bool executeCompletionManually;

        public TaskBarrier()
        {
        }

        public TaskBarrier(IEnumerable<string> initialTasks)
        {
            tasks.UnionWith(initialTasks);
        }

        public void AddTask(string task)
        {
            tasks.Add(task);
        }

        public bool HasTask(string task)
        {
            return tasks.Contains(task);
        }

        /// <summary>
        /// True when no task is pending.
        /// </summary>
        public bool CompletedTasks()
        {
            return tasks.Count == 0;
        }

        /// <summary>
        /// Runs the completions when this was the last pending task, unless they are run manually.
        /// </summary>
        public void TaskDone(string task)
        {
            if (!tasks.Remove(task) || tasks.Count > 0 || executeCompletionManually)
            {
                return;
            }

            ExecuteCompletion();
        }

        /// <summary>
        /// A completion added while no task is pending waits for the next countdown.
        /// </summary>
        public void AddCompletion(Action completion)
        {
            if (completion != null)
            {
                completions.Add(completion);
            }
        }

        public void ClearCompletionCallbacks()
        {
            completions.Clear();
        }

        /// <summary>
        /// The completions are dropped once they have run, so they run at most once.
        /// </summary>
        public void DestroyCompletionAfterExecution()
        {
            destroyCompletionAfterExecution = true;
        }

        /// <summary>
        /// Finishing the last task no longer runs the completions; ExecuteCompletion does.
        /// </summary>
        public void ExecuteCompletionManually()
        {
            executeCompletionManually = true;
        }

        public void ExecuteCompletion()
        {
            var toRun = completions.ToArray();
            if (destroyCompletionAfterExecution)
            {
                completions.Clear();
            }

            foreach (var completion in toRun)
            {
                completion();
            }
        }
    }
}
