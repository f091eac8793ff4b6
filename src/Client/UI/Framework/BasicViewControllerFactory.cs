/*
 * Turns prefabs given once at construction into view controllers for loading, generic popups,
 * request blocking and tooltips. Each create call builds a new controller from its stored prefab;
 * nothing is cached, so every call yields a separate controller.
 */
using UnityEngine;
using BRIBEVEL.Kart.Client.UI.GenericPopup;
using BRIBEVEL.Kart.Client.UI.Common;
using BRIBEVEL.Kart.Client.UI.Loading;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public class BasicViewControllerFactory
    {
        private readonly GameObject loadingViewPrefab;
        private readonly GameObject genericPopupViewPrefab;
        private readonly GameObject requestBlockViewPrefab;
        private readonly GameObject tooltipViewPrefab;
        
        /// <summary>
        /// Prefabs are stored as given with no null check, and each is passed on only when its
        /// controller is created.
        /// </summary>
        public BasicViewControllerFactory(GameObject loadingViewPrefab, GameObject genericPopupViewPrefab,
            GameObject requestBlockViewPrefab, GameObject tooltipViewPrefab)
        {
            this.loadingViewPrefab = loadingViewPrefab;
            this.genericPopupViewPrefab = genericPopupViewPrefab;
            this.requestBlockViewPrefab = requestBlockViewPrefab;
            this.tooltipViewPrefab = tooltipViewPrefab;
        }

        /// <summary>
        /// Only the loading controller takes the wireframe, supplied per call rather than stored
        /// here.
        /// </summary>
        public LoadingViewController CreateLoadingViewController(SceneWireframe wireframe)
        {
            return new LoadingViewController(loadingViewPrefab, wireframe);
        }

        public GenericPopupViewController CreateGenericPopupViewController()
        {
            return new GenericPopupViewController(genericPopupViewPrefab);
        }
        
        public RequestBlockViewController CreateRequestBlockViewController()
        {
            return new RequestBlockViewController(requestBlockViewPrefab);
        }

        public TooltipViewController CreateTooltipViewController()
        {
            return new TooltipViewController(tooltipViewPrefab);
        }
    }
}
