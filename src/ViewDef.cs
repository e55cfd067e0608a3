/// <summary>
/// 界面编号。The name is also the prefab's name under Resources/Prefabs/UI/.
/// </summary>
public enum ViewDef
{
    UILoginView,
    UIMainView,
    UITopInfoView,
    UIFlywordsView,
    UIBigPromptView,
    UICommonPromptView,
    UISkinLevel,
    UIGuideView,
    UISignView,
    UIWorkView,
    UITurntableView,
    UIPlaywayView,
    UISetView,
    UITaskView,
    UIShopView,
    UIMapView,
    UIPlayerView,
    UIExchangeView,
    UIRecordView,
    UIInviteView,
    UIPlayersetView,
    UITextView
}
