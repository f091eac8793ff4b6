/*
 * Fetches the available tasks with their ranking scores through the metagame queue. It also
 * subscribes and unsubscribes to pushed score updates on a fixed route through the metagame
 * client. A null fetch response calls neither callback. Unsubscribing goes by route only, so it
 * does not target a particular callback.
 */
using System;
using Protos;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class TaskClient
    {
        private readonly MetagameClientQueue queue;
        private readonly MetagameClient client;

        public TaskClient(MetagameClientQueue queue, MetagameClient client)
        {
            this.queue = queue;
            this.client = client;
        }
        
        public void GetAvailableTasks(Action<TaskScoreResponse> success, Action<string> failure = null)
        {
            queue.Request<TaskScoreResponse>("metagame.taskHandler.availableTasksRanking",
                null, res =>
                {
                    if (res != null)
                    {
                        success?.Invoke(res);
                    }
                }, (code, message) =>
                {
                    failure?.Invoke(code);
                });
        }
        
        public void SubscribeToTasks(Action<TaskScoreUpdate> callback)
        {
            // This route string must match the one in UnsubscribeToTasks for unsubscribing to take
            // effect.
            client.Subscribe("metagame.task.scoreUpdate", callback);
        }

        public void UnsubscribeToTasks()
        {
            client.Unsubscribe("metagame.task.scoreUpdate");
        }
    }
}
