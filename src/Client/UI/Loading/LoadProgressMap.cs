/*
 * Combines several ILoadProgress sources, keyed by their LoadName, into one progress value that is
 * the plain mean of their individual progress values. Sources can be passed to the constructor,
 * added or replaced later, or all cleared.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.App.Loader;
using System.Linq;

namespace BRIBEVEL.Kart.Client.UI.Loading
{
	public class LoadProgressMap: ILoadProgress
	{
		readonly IDictionary<string, ILoadProgress> loadings;

		public string LoadName => "LoadProgressMap";

		public LoadProgressMap(params ILoadProgress[] loads)
		{
			loadings = new Dictionary<string, ILoadProgress>(loads.Length);
			foreach (var loadProgress in loads)
			{
				// Dictionary.Add throws if two passed sources share a LoadName, unlike
				// AddLoadProgress, which replaces the earlier entry.
				loadings.Add(loadProgress.LoadName, loadProgress);
			}
		}

		public void AddLoadProgress(ILoadProgress loadProgress)
		{
			if (loadings.ContainsKey(loadProgress.LoadName))
			{
				loadings.Remove(loadProgress.LoadName);
			}
			loadings.Add(loadProgress.LoadName, loadProgress);
		}

		public void Clear()
		{
			loadings.Clear();
		}

		public float LoadProgress
		{
			get
			{
				var currentProgress = loadings.Sum((kv) => kv.Value.LoadProgress);
				// An empty map reports 0 instead of dividing by zero; three sources at 1, 0.5 and
				// 0 sum to 1.5 and report 0.5.
				if (loadings.Count <= 0)
				{
					return 0;
				}
				return currentProgress / loadings.Count;
			}
		}
	}
}
