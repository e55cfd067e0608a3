/*
 * Declares plain option holders that callers fill in and pass when they open a prompt view.
 * UIExchangeView, for example, opens UIBigPromptView with a TextTips. Also declares a controller
 * that builds the common prompt view on the Tips layer and registers it with ViewManager under its
 * view id.
 */
using System;
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommonPromptTips
{
    public bool isShowAd;
    public AdsIndex adsIndex;
    public string area;
    public BigInteger count;
    public BigInteger mult;
    public Action entAction;
    public Action cleAction;
    public OptType optType;
    public string str;
}

public class TextTips
{
    /// <summary>
    /// UIExchangeView sets this to numeric string ids such as 141, 145 and 154, not to the text
    /// itself.
    /// </summary>
    public int strWords;
    public int strAtten;
    public Action entAction;
    public Action cleAction;
}

public class AddSpeedTips
{ 
    public Action entAction;
}

public class OfflineTips
{
    public string words;
    public Action entAction;
}

public class NormalTips
{
    public string words;
    public string price;
    public Action entAction;
    public Action cleAction;
}

public class ShenHeTips
{
    public Action entAction;
}

public class FriendTips
{
    public string name;
    public string icon;
    public string title;
    public Action entAction;
    public Action cleAction;
}

public class LoginTips
{
    public Action fbAction;
    public Action guestAction;
    public Action tweetAction;
}


public class MedalTips
{
    public string icon;
    public string name;
}

public class AdBuyPropTips
{
    public string text;
    public Action entAction;
    public Action cleAction;
}
public class UICommonPromptViewController:BaseController
{
    private UICommonPromptView commonPromptView ;
    public UICommonPromptViewController()
    {
        // The view is built first and then registered, so ViewManager can reach it by
        // ViewDef.UICommonPromptView as soon as this controller exists.
        commonPromptView = new UICommonPromptView(this,LayoutUI.Tips,ViewDef.UICommonPromptView);
        ViewManager.Ins.register(ViewDef.UICommonPromptView, commonPromptView);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        // No prompt-specific events are handled here, so every event goes to BaseController
        // unchanged.
        base.HandleEvent(ev,le);
    }
}
