/*
 * Requests the ranking for a task event through the metagame queue and writes it into the task's
 * Rank before passing it to success. A null response calls neither callback. Failure is optional
 * and receives no error details.
 */
using System;
using Protos;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class RankingClient
    {
        private readonly MetagameClientQueue queue;
        private readonly MetagameClient client;

        public RankingClient(MetagameClientQueue queue, MetagameClient client)
        {
            this.queue = queue;
            this.client = client;
        }

        public void GetTaskRanking(TaskEvent task, Action<TaskRankingResponse> success, Action failure = null)
        {
            queue.Request<TaskRankingResponse>("metagame.taskHandler.ranking",
                new TaskRankingArgs{ TaskId = task.Id }, res =>
                {
                    if (res != null)
                    {
                        task.Rank.UpdateRank(res);
                        success?.Invoke(res);
                    }
                }, (code, message) =>
                {
                    failure?.Invoke();
                });
        }
    }
}
