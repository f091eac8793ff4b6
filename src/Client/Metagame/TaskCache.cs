/*
 * Tracks task progress: TaskEvents holds only tasks that got a score update, and GetTaskEvent
 * falls back to TaskConfig for the rest. UpdateTasks applies server scores and reports whether any
 * task moved to another milestone. The finished and ongoing id lists read TaskConfig events, and
 * every list leaves out tasks of type "cup".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using BRIBEVEL.Kart.Utils;
using BRIBEVEL.Kart.Utils.Analytics;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.Metagame {
    [Serializable]
    public class TaskCache : MetagameCache {
        readonly TaskConfig taskConfig;

        Dictionary<string, TaskEvent> TaskEvents { get; set; }

        public TaskCache(TaskConfig taskConfig) {
            this.taskConfig = taskConfig;
            Reset();
        }

        void Reset() {
            TaskEvents    = new Dictionary<string, TaskEvent>();
        }

        public TaskEvent GetTaskEvent(string taskId) {
            if (!TaskEvents.ContainsKey(taskId)) {
                return taskConfig.GetTaskEvent(taskId);
            } else {
                return TaskEvents[taskId];
            }
        }

        /// <summary>
        /// Applies every update without stopping at the first milestone change, so all scores are
        /// stored.
        /// </summary>
        public bool UpdateTasks(RepeatedField<Protos.TaskScoreUpdate> res) {
            bool milestoneReached = false;
            foreach (Protos.TaskScoreUpdate update in res) {
                if (UpdateTask(update)) {
                    milestoneReached = true;
                }
            }
            return milestoneReached;
        }

        /// <summary>
        /// The milestone is read before the score is set and again after; a differing milestone
        /// means one was reached. A task seen for the first time is seeded from TaskConfig and
        /// marked started.
        /// </summary>
        public bool UpdateTask(Protos.TaskScoreUpdate update) {
            string taskId = update.TaskId;
            if (!TaskEvents.ContainsKey(taskId)) {
                TaskEvents.Add(taskId, taskConfig.GetTaskEvent(taskId));
            }

            TaskEvents[taskId].Started = true;

            var rank = TaskEvents[taskId].Rank;
            var currentMilestone = TaskEvents[taskId].GetCurrentMilestone();

            rank.CurrentPoints = update.Score;

            return (TaskEvents[taskId].GetCurrentMilestone() != currentMilestone);
        }

        /// <summary>
        /// Reads events from TaskConfig, not TaskEvents, so a task counts as finished only if its
        /// config event says so.
        /// </summary>
        public List<string> GetFinishedTasksIds() {
            return taskConfig.GetIds().Where(id => taskConfig.GetTaskEvent(id).Finished &&
            !taskConfig.GetTaskEvent(id).Type.Equals("cup")).ToList();
        }

        public List<string> GetOngoingTasksIds() {
            return taskConfig.GetIds().Where(id => !taskConfig.GetTaskEvent(id).Finished &&
            !taskConfig.GetTaskEvent(id).Type.Equals("cup")).ToList();
        }

        /// <summary>
        /// Only tasks that have had a score update appear here.
        /// </summary>
        public List<TaskEvent> GetStartedTasks() {
            return TaskEvents.Values.Where(task => !task.Type.Equals("cup")).ToList();
        }
    }
}
