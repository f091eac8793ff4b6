/*
 * Builds TaskEvent objects on demand from the "tasks" and "taskItems" sections of a config JSON
 * object. GetTaskEvent looks up an event by id, and InstantiateTask fills it in. The event gets
 * rank rewards keyed by player position, milestone rewards keyed by points, and the task items
 * shared by all events of the same type. Its start time is placed on the event's repeating
 * available/unavailable cycle. Nothing is cached, so each call parses the JSON again and returns a
 * new object.
 */
using System;
using System.Linq;
using SimpleJson;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Modules;

namespace BRIBEVEL.Kart.Client.Metagame
{
    public class TaskConfig
    {
        private readonly JsonObject taskEventsData;
        private readonly JsonObject taskItemsData;

        public TaskConfig(SimpleJson.JsonObject data)
        {
            // If either section is missing, both fields stay null.
            if (data.ContainsKey("tasks") == false || data.ContainsKey("taskItems") == false)
            {
                return;
            }

            taskEventsData = data.Get<JsonObject>("tasks");
            taskItemsData = data.Get<JsonObject>("taskItems");
        }

        private TaskEvent InstantiateTask(JsonObject taskEventData, string id)
        {
            var taskEvent = new TaskEvent
            {
                Id = id,
                Type = taskEventData.Get<string>("type"),
                Description = taskEventData.Get<string>("description"),
                Rank = InstantiateRank(taskEventData.Get<JsonObject>("rankRewards")),
                Rewards = new System.Collections.Generic.Dictionary<int, RewardMap>(),
                TaskItems = new System.Collections.Generic.List<TaskItem>()
            };

            var milestonesObject = taskEventData.Get<JsonObject>("milestoneRewards");
            // Keys are sorted as numbers, so "100" comes after "20", and TotalPoints ends up as
            // the highest milestone.
            foreach (var key in milestonesObject.Keys.OrderBy(int.Parse))
            {
                var milestonePoints = int.Parse(key);
                taskEvent.Rewards.Add(milestonePoints, milestonesObject.Get<JsonObject>(key).ToRewardMap());
                taskEvent.TotalPoints = Math.Max(taskEvent.TotalPoints, milestonePoints);
            }

            // Items come from the taskItems list named by the event's type, not by its id.
            foreach (JsonObject taskItemData in taskItemsData.Get<JsonArray>(taskEvent.Type))
            {
                taskEvent.TaskItems.Add(InstantiateTaskItem(taskItemData));
            }

            UpdateStartDate(taskEvent, taskEventData);

            return taskEvent;
        }

        private TaskItem InstantiateTaskItem(JsonObject taskItemData)
        {
            return new TaskItem
            {
                Id = taskItemData.Get<string>("id"),
                Description = taskItemData.Get<string>("description"),
                Points = taskItemData.Get<string>("points")
            };
        }

        private Rank InstantiateRank(JsonObject rankRewards)
        {
            var rank = new Rank();

            // Each key is a player position, parsed as an int.
            foreach (string playerPosKey in rankRewards.Keys)
            {
                rank.Rewards.Add(int.Parse(playerPosKey), rankRewards.Get<JsonObject>(playerPosKey).ToRewardMap());
            }

            return rank;
        }

        private void UpdateStartDate(TaskEvent taskEvent, JsonObject taskEventData)
        {
            var startDate = TimeFormatter.ParseStringDate(taskEventData.GetWithDefault("startDate", (string)null));
            var available = taskEventData.Get<int>("available");
            var unavailable = taskEventData.Get<int>("unavailable");
            var periodicity = available + unavailable; //!< Period of time while a task is available/unavailable

            // Seconds since the configured start; this is negative if the start is still ahead.
            double totalSeconds = AppDateTime.UtcNow.Subtract(startDate).TotalSeconds;

            if (totalSeconds > periodicity) //!< Means task started already
            {
                // Once more than a whole cycle has passed, only the position within the current
                // cycle counts. Example: available 3600, unavailable 7200, start 25000 seconds
                // ago. 25000 % 10800 = 3400, so the current cycle began 3400 seconds ago and is
                // still in its available part.
                totalSeconds %= periodicity;
            }

            taskEvent.AvailableSeconds = available;
            // StartDateTime is the start of the current cycle, or the configured start if that is
            // still ahead.
            taskEvent.StartDateTime = AppDateTime.UtcNow.Subtract(TimeSpan.FromSeconds(totalSeconds));
        }

        public TaskEvent GetTaskEvent(string taskId)
        {
            // Unknown ids give null instead of throwing.
            if (taskEventsData.ContainsKey(taskId) == false)
            {
                return null;
            }

            var taskEventData = taskEventsData.Get<JsonObject>(taskId);
            return InstantiateTask(taskEventData, taskId);
        }

        public System.Collections.Generic.IEnumerable<string> GetIds()
        {
            return taskEventsData.Keys;
        }
    }
}
