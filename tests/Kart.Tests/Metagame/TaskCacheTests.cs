/*
 * Tests TaskCache against one task, t1, whose milestones are written in JSON as 250, 100, 500.
 * Each test gets a fresh cache, sends TaskScoreUpdates for t1 and checks what UpdateTask returns
 * and what the milestone queries on the task report.
 */
using BRIBEVEL.Kart.Client.Metagame;
using Google.Protobuf.Collections;
using Protos;
using Xunit;

namespace Kart.Tests.Metagame
{
    public class TaskCacheTests
    {
        /// <summary>
        /// The milestone keys are strings written out of order, while the tests expect them in
        /// numeric order: 100, 250, 500.
        /// </summary>
        const string TaskConfigJson = """
            {
              "tasks": {
                "t1": {
                  "type": "race", "description": "Win races", "available": 86400, "unavailable": 3600,
                  "milestoneRewards": { "250": { "currencies": { "soft": 20 } }, "100": { "currencies": { "soft": 10 } }, "500": { "items": { "lvl_big": 1 } } },
                  "rankRewards": { "1": { "currencies": { "hard": 5 } } }
                }
              },
              "taskItems": { "race": [{ "id": "win", "description": "Win a race", "points": "50" }] }
            }
            """;

        readonly TaskCache taskCache = new TaskCache(new TaskConfig(MetagameData.Json(TaskConfigJson)));

        /// <summary>
        /// Builds a score update for t1 only.
        /// </summary>
        static TaskScoreUpdate Score(int score) => new TaskScoreUpdate { TaskId = "t1", Score = score };

        [Fact]
        public void ScoreReplacesPointsAndReportsMilestoneChanges()
        {
            // Score 50 is below the first milestone of 100, so no change is reported. 150 passes
            // 100, so a change is reported. 200 stays between 100 and 250, so none is. In the
            // batch, 600 passes both 250 and 500.
            Assert.False(taskCache.UpdateTask(Score(50)));
            Assert.True(taskCache.UpdateTask(Score(150)));
            Assert.False(taskCache.UpdateTask(Score(200)));
            Assert.True(taskCache.UpdateTasks(new RepeatedField<TaskScoreUpdate> { Score(220), Score(600) }));

            var task = taskCache.GetTaskEvent("t1");
            Assert.True(task.Started);
            // The points are 600, the last score, and not the sum of the scores sent. So each
            // update replaces the points.
            Assert.Equal(600, task.Rank.CurrentPoints);
            Assert.Equal(500, task.GetCurrentMilestone());
        }

        [Fact]
        public void MilestonesFollowThePointsInNumericOrder()
        {
            taskCache.UpdateTask(Score(150));
            var task = taskCache.GetTaskEvent("t1");

            // TotalPoints is 500, the highest milestone.
            Assert.Equal(500, task.TotalPoints);
            // At 150 points the next milestone is 250, the second in order. Points toward 250 are
            // 150. Toward 100 they are 100, not 150.
            Assert.Equal(250, task.GetNextMilestone());
            Assert.Equal(2, task.GetMilestoneIndex());
            Assert.Equal(150, task.GetAchievedMilestonePoints(250));
            Assert.Equal(100, task.GetAchievedMilestonePoints(100));
            Assert.Equal(20, task.GetRewardsByMilestone(250).GetAmount("soft"));

            taskCache.UpdateTask(Score(900));

            // At 900 points, beyond every milestone, the next one stays at 500 and the index stops
            // at 3.
            Assert.Equal(500, task.GetNextMilestone());
            Assert.Equal(3, task.GetMilestoneIndex());
        }
    }
}
