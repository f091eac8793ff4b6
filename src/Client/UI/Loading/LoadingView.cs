/*
 * Each frame turns the current progress fraction into a percentage for the loading bar, and every
 * 180 seconds of accumulated frame time asks its DataProvider for an update, which
 * LoadingViewController answers with a new message.
 */
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Loading
{
	public class LoadingView : MonoBehaviour
	{
		[SerializeField] private LoadingBarView loadingBar;
		[SerializeField] private Text loadingMessageLabel;

		private ILoadProgress loadProgress;
		private float time;
		public IDataProvider DataProvider { private get; set; }

		public void SetupLoadingMessage(string message)
		{
			loadingMessageLabel.text = message;
		}

		public void SetupLoadProgress(ILoadProgress progress)
		{
			loadProgress = progress;
		}

		void Update()
		{
			if (loadProgress != null)
			{
				loadingBar.SetPercentage(loadProgress.LoadProgress * 100f);
			}

			time += Time.deltaTime;
			// The timer returns to 0 after each request, so requests repeat about every 180
			// seconds; it resets even when no DataProvider is set.
			if (time < 180f)
			{
				return;
			}
			DataProvider?.RequestUpdate();
			time = 0;
		}
	}
}
