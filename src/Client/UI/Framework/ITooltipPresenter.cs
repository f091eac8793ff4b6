/*
 * Exposes its tooltip view controller and presents a tooltip from title, subtitle and text.
 */
using BRIBEVEL.Kart.Client.UI.Common;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
    public interface ITooltipPresenter
    {
        TooltipViewController TooltipVc { get; }

        void PresentTooltip(string title, string subtitle, string text);
    }
}
