using System.Numerics;

/// <summary>
/// Registers the big prompt and shows the offline income prompt when UIMainView pushes OffLine
/// with the offline seconds; its confirm pays seconds x income per second.
/// </summary>
public class UIBigPromptViewController : BaseController
{
    private UIBigPromptView bigPromptView;
    public UIBigPromptViewController() : base()
    {
        bigPromptView = new UIBigPromptView(this, LayoutUI.Tips, ViewDef.UIBigPromptView);
        ViewManager.Ins.register(ViewDef.UIBigPromptView, bigPromptView);
        RegisterEvent(EventDef.OffLine);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        if (ev == EventDef.OffLine)
        {
            BigInteger gold = BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome() * le.IntParam0;
            OfflineTips tips = new OfflineTips();
            tips.words = StrUtils.formatDuring(le.IntParam0) + "\n+" + StrUtils.BigFormat(gold);
            tips.entAction = () =>
            {
                BaseClass<PlayerManager>.Ins.Player.AddGold(gold);
            };
            ViewManager.Ins.open(ViewDef.UIBigPromptView, TipsType.Offline, tips);
        }
    }
}
