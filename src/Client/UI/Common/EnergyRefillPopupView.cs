/*
 * Fills a confirmation popup's labels with localized text and the refill cost. It passes the
 * popup's confirm and cancel actions on to the handlers given to Setup.
 */
using System;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.UI.Common
{
  public class EnergyRefillPopupView : AnimatedViewUi
  {
    [Header("Static Text")]
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text refillLabel;
    [SerializeField] private Text costLabel;
    [SerializeField] private Text cancelLabel;
    [SerializeField] private Text confirmLabel;

    private event Action PressedCancel;
    private event Action PressedConfirm;

    public void Setup(Action pressedCancel, Action pressedConfirm, int cost)
    {
      // Handlers are added, not replaced, so calling Setup again leaves the earlier handlers
      // subscribed as well, and each press invokes both.
      PressedCancel += pressedCancel;
      PressedConfirm += pressedConfirm;

      titleLabel.text = Localization.Get("are_you_sure");
      refillLabel.text = Localization.Get("energy_refill");
      // Shows the cost as a bare number with no localized wording; for example, 50 becomes "50".
      costLabel.text = string.Format("{0}", cost);
      cancelLabel.text = Localization.Get("cancel");
      confirmLabel.text = Localization.Get("confirm");
    }

    public void OnConfirm()
    {
      // The null check covers the case where Setup was never called, so the press does nothing.
      if (PressedConfirm != null) PressedConfirm();
    }

    public void OnCancel()
    {
      if (PressedCancel != null) PressedCancel();
    }
  }
}
