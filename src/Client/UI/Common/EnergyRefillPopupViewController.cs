/*
 * Drives the energy refill popup. On presentation it binds the view to Close and Confirm with the
 * configured cost and logs an analytics event. On confirm it either closes, opens an in-app
 * purchase popup, or asks the server for a refill. A request indicator on the wireframe stays up
 * until the refill's success callback dismisses it.
 */
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils.Analytics;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Common
{
  public class EnergyRefillPopupViewController : CloseableViewController<EnergyRefillPopupView>
  {
    private readonly SceneWireframe wireframe;
    private readonly ViewControllerFactory vcFactory;
    private readonly PlayerCache playerCache;
    private readonly PlayerConfig playerConfig;
    private readonly PlayerClient playerClient;

    public EnergyRefillPopupViewController(GameObject viewPrefab, SceneWireframe wireframe,
      ViewControllerFactory vcFactory, PlayerCache playerCache, PlayerConfig playerConfig, PlayerClient playerClient)
      : base(viewPrefab)
    {
      this.wireframe = wireframe;
      this.vcFactory = vcFactory;
      this.playerCache = playerCache;
      this.playerConfig = playerConfig;
      this.playerClient = playerClient;
    }

    private void SetupView()
    {
      // Cancel maps straight to Close, while confirm goes through the checks in Confirm.
      View.Setup(Close, Confirm, playerConfig.EnergyRefillCost);
    }

    public override void OnPresent()
    {
      SetupView();
      AnalyticsUtils.OpenEnergyPopup(-1);
    }

    public override void OnDismiss()
    {
      AnalyticsUtils.CloseEnergyPopup(-1);
    }

    private void Confirm()
    {
      // When energy is already full, nothing is spent and the popup just closes.
      if (playerCache.IsEnergyAtMax)
      {
        Close();
        return;
      }

      // Check to see if the player can afford the refill
      if (playerCache.Hard < playerConfig.EnergyRefillCost)
      {
        // The purchase popup is asked to cover the shortfall in hard currency. For example, a cost
        // of 50 with 30 held gives 20. This popup stays open underneath it.
        var diff = playerConfig.EnergyRefillCost - playerCache.Hard;
        vcFactory.CreateBuyIapPopupViewController(wireframe, diff, "hard")
                  .PresentOver(wireframe.CurrentViewController);
        return;
      }

      // The indicator is shown before the request is sent. Only the success callback dismisses it
      // and closes the popup, since no failure callback is passed.
      wireframe.PresentRequesting(null, false);

      playerClient.RefillEnergy(
        () =>
        {
          wireframe.DismissRequesting();
          Close();
        },
        null);
    }
  }
}
