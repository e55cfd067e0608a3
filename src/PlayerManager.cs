/*
 * Singleton that holds the current Player, a level number and a flag for Facebook SDK setup.
 * FackBookInit chains SDK init, a profile fetch and a login retry through callbacks.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// 玩家管理
/// </summary>
public class PlayerManager : BaseClass<PlayerManager>
{
    private Player player;
    /// <summary>
    /// The getter never returns null: assigning null makes the next read create a fresh Player.
    /// </summary>
    public Player Player
    {
        get
        {
            if(player == null)
            {
                player = new Player();
            }
            return player;
        }
        set
        {
            player = value;
        }
    }

    private int curLevel = 0;
    public int CurLevel
    {
        get
        {
            return curLevel;
        }
        set
        {
            curLevel = value;
        }
    }

    private bool isfacebook = false;
    public bool IsFaceBook
    {
        get
        {
            return isfacebook;
        }
        set
        {
            isfacebook = value;
        }
    }
    
    public void Init()
    {
        
    }

    public void FackBookInit(Action action)
    {
        FaceBookManager.Init(() =>
        {
            // Set as soon as the SDK init callback runs, before any login result; the caller's
            // action runs then too.
            isfacebook = true;
            if (action != null)
                action();
            // The second callback given to GetMyInfo runs LoginResult, then fetches the profile
            // again; that fetch's second callback closes UILoginView.
            FaceBookManager.GetMyInfo((info => {
                if (!string.IsNullOrEmpty(info))
                {
                    FBUserInfo user = JsonConvert.DeserializeObject<FBUserInfo>(info);
                }
            }), () => {
                FaceBookManager.LoginResult(() => {
                    FaceBookManager.GetMyInfo(info => {
                        if (!string.IsNullOrEmpty(info))
                        {
                            FBUserInfo user = JsonConvert.DeserializeObject<FBUserInfo>(info);
                        }
                    }, () => {
                        BaseClass<ViewManager>.Ins.close(ViewDef.UILoginView);
                    });
                });
            });
        });
    }


}
