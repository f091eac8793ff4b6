/*
 * Describes a timed task event whose milestones are the point thresholds used as keys in Rewards,
 * measured against Rank.CurrentPoints. The milestone helpers rely on the keys enumerating in
 * ascending order and on Rewards being non-empty.
 */
using BRIBEVEL.Kart.Utils;
using System;
using System.Linq;
using System.Collections.Generic;

namespace BRIBEVEL.Kart.Client.Metagame {
  public class TaskEvent {
    public string Id;
    public string Type;
    public string Description;
    public int AvailableSeconds;
    public int TotalPoints;
    public bool Started;
    public bool Finished {
      // Finished once StartDateTime plus AvailableSeconds is before the current app time.
      get { return GetEndDate() < AppDateTime.UtcNow; }
    }
    public bool Ongoing {
      get { return Started && !Finished; }
    }

    public DateTime StartDateTime;
    public List<TaskItem> TaskItems;
    public Dictionary<int, RewardMap> Rewards;
    public Rank Rank;

    public int GetMilestoneIndex() {
      return Rewards.Keys.ToList().IndexOf(GetNextMilestone()) + 1;
    }

    public int GetCurrentMilestone() {
      // Returns the last threshold strictly below the points, or 0 if there is none. For example,
      // with keys 100, 250 and 500 and 250 points, this is 100, the next milestone is 250 and the
      // index is 2.
      return Rewards.Keys.LastOrDefault(x => Rank.CurrentPoints > x);
    }

    public int GetMilestonesCount() {
      return Rewards.Count;
    }

    public int GetNextMilestone() {
      return Rank.CurrentPoints < Rewards.Last().Key ?
          Rewards.Keys.FirstOrDefault(x => Rank.CurrentPoints <= x) : Rewards.Last().Key;
    }

    public string GetTitle() {
      return Localization.Get(Type);
    }

    public DateTime GetEndDate() {
      return StartDateTime.Add(TimeSpan.FromSeconds(AvailableSeconds));
    }

    public ItemAmountMap GetRewardsByMilestone(int milestone) {
      return Rewards[milestone].ToItemAmountMap();
    }

    public ItemAmountMap GetRewards() {
      ItemAmountMap totalRewards = new ItemAmountMap();
      foreach (KeyValuePair<int, RewardMap> item in Rewards) {
        totalRewards.Absorb(item.Value.ToItemAmountMap());
      }
      return totalRewards;
    }

    public int GetAchievedMilestonePoints(int milestone) {
      if (Rank.CurrentPoints < milestone) {
        // Below the milestone, the modulo returns non-negative points unchanged, so the result is
        // the smaller of points and milestone: for example, 80 of 100 gives 80.
        return Rank.CurrentPoints % milestone;
      }
      return milestone;
    }

    public int GetMilestoneByIndex(int milestoneIndex) {
      return Rewards.Keys.ToArray()[milestoneIndex];
    }

    public TaskSource GetSource(int milestone) {
      return new TaskSource(Id, "milestone", milestone);
    }

    public TaskSource GetRankSource() {
      return new TaskSource(Id, "rank", GetEndDate().ToMillis());
    }

    public TaskSource[] GetAllSources() {
      // The rank source comes first, tagged with the end time in milliseconds, followed by one
      // source per milestone in key order.
      List<TaskSource> sources = new List<TaskSource> { GetRankSource() };
      for (int i = 0; i < GetMilestonesCount(); ++i) {
        sources.Add(GetSource(GetMilestoneByIndex(i)));
      }
      
      return sources.ToArray();
    }
  }
}
