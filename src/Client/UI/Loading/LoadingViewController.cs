/*
 * Builds the loading screen and serves as its data provider. It starts the bar on a
 * ZeroLoadProgress and lets callers swap in a real source through the write-only LoadProgress
 * property. It shows a tip picked at random from a fixed list when presented and again whenever
 * the view asks for an update.
 */
using System.Collections.Generic;
using BRIBEVEL.Kart.App.Loader;
using BRIBEVEL.Kart.Client.UI.Framework;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Loading
{
	public class LoadingViewController: RootViewController<LoadingView>, IDataProvider
	{
		private readonly IList<string> loadingMessages;

		public LoadingViewController(GameObject viewPrefab, SceneWireframe wireframe): base(viewPrefab, wireframe, null)
		{
			loadingMessages = CreateMockLoadMessages();
			// Gives the view a progress source before any caller sets LoadProgress, so Update
			// drives the bar from the first frame.
			View.SetupLoadProgress(new ZeroLoadProgress(string.Empty));
			View.DataProvider = this;
		}

		public ILoadProgress LoadProgress { set => View.SetupLoadProgress(value); }

		public void RequestUpdate()
		{
			// The upper bound is exclusive, so indexes are 0 to Count - 1.
			var index = UnityEngine.Random.Range(0, loadingMessages.Count);
			View.SetupLoadingMessage(loadingMessages[index]);
		}

		public override void OnPresent()
		{
			RequestUpdate();
		}

		public override void OnDismiss(){}
		public override void OnApplicationFocus(bool focus){}
		public override void OnApplicationPause(bool pause){}

		private static IList<string> CreateMockLoadMessages()
		{
			return new List<string>(5)
			{
				"Press the jump/drift button on a ramp to make a trick!",
				"Use your items wisely. They can be key to victory!",
				"Use the control stick to turn your kart.",
				"The kart auto-accelerates.",
				"There are 3 drift turbo levels. The 3rd one is very strong!"
			};
		}
	}
}
