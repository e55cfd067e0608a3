using System.Numerics;
using UnityEngine;

public class Baoxiang : MonoBehaviour {
    public string type;
    public string count;
    public int index;

    private void OnMouseDown() {
        // Taps that land on UI are ignored, so a chest behind a panel does not open.
        if (!InputUtil.IsPointerOverGameObject(Input.mousePosition)) {
            var tips = new CommonPromptTips();
            tips.isShowAd = true;
            // count is a whole number as written by BigInteger, so it is read back exactly.
            tips.count = BigInteger.Parse(count);
            tips.mult = (BigInteger) 1;
            tips.optType = OptType.VIDEO_AD;
            tips.adsIndex = AdsIndex.TreasureChest;
            // The reward goes out before the prompt opens.
            BaseClass<PlayerManager>.Ins.Player.OpenBox(type, tips.count.ToString(), index);
            tips.entAction = () => {
                BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
            };
            BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView,
                type == "COINS" ? TipsType.TREASURE_COINS : TipsType.TREASURE_SHOESCOINS, tips);
        }
    }
}
