using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using Xunit;

namespace Kart.Tests.Core
{
    public class TaskBarrierTests
    {
        // LoaderClient: the completion is added before the tasks and runs once the last one is done.
        [Fact]
        public void RunsCompletionsInOrderAfterTheLastTask()
        {
            var log = new List<string>();
            var barrier = new TaskBarrier();
            barrier.AddCompletion(() => log.Add("first"));
            barrier.AddTask("load_configs");
            barrier.AddTask("authenticate");
            barrier.AddCompletion(() => log.Add("second"));

            barrier.TaskDone("authenticate");
            barrier.TaskDone("unknown");
            Assert.Empty(log);

            barrier.TaskDone("load_configs");
            Assert.Equal(new[] { "first", "second" }, log);
        }

        // LoaderClient/ConfigClient failure path: Clear, AddCompletion(failure), TaskDone. A later
        // success doesn't bring the success back, and the last failure is the one reported.
        [Fact]
        public void LastFailureWinsOverSuccess()
        {
            var log = new List<string>();
            var barrier = new TaskBarrier();
            barrier.AddCompletion(() => log.Add("success"));
            barrier.AddTask("load_configs");
            barrier.AddTask("create_player");
            barrier.AddTask("data-item");

            barrier.ClearCompletionCallbacks();
            barrier.AddCompletion(() => log.Add("failure create_player"));
            barrier.TaskDone("create_player");
            barrier.ClearCompletionCallbacks();
            barrier.AddCompletion(() => log.Add("failure data-item"));
            barrier.TaskDone("data-item");
            barrier.TaskDone("load_configs");

            Assert.Equal(new[] { "failure data-item" }, log);
        }

        // SceneWireframe: finishing the last task doesn't run the completions; ExecuteCompletion
        // does, once, and a null completion is allowed.
        [Fact]
        public void ManualExecutionRunsOnceWhenAsked()
        {
            var runs = 0;
            var barrier = new TaskBarrier(new List<string> { "starting" });
            barrier.DestroyCompletionAfterExecution();
            barrier.ExecuteCompletionManually();
            barrier.AddTask("metagame");

            barrier.TaskDone("starting");
            barrier.AddCompletion(() => runs++);
            barrier.TaskDone("metagame");
            barrier.AddCompletion(null);
            Assert.True(barrier.CompletedTasks());
            Assert.Equal(0, runs);

            barrier.ExecuteCompletion();
            barrier.ExecuteCompletion();
            Assert.Equal(1, runs);
        }
    }
}
