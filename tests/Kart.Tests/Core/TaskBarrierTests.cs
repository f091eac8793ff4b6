using System.Collections.Generic;
using BRIBEVEL.Kart.Utils;
using Xunit;

namespace Kart.Tests.Core
{
    public class TaskBarrierTests
    {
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
    }
}
