/*
 * Drives the settings window. Init finds the panel and its close, music, notification, sound and
 * credit buttons. Each button only dispatches an action: close returns to the main window and
 * credit opens UI_credit as an animated dialog. OnUpdate ignores the emitted state and reads the
 * three option flags straight from GameContextModel, so it shows whatever SettingStore toggled
 * before emitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LormeRen;

public class SettingHolder : UFUIHolder<SettingHolder>
{
    private GameObject root;
    private GameObject back;
    private GameObject musicoption;
    private GameObject notificationoption;
    private GameObject soundoption;
    private GameObject credit;

	public SettingHolder()
	{
	}

	public override void Init()
    {
        root = GameObject.Find("UIRoot").FindChild("UI_setting01");
        back = GetRoot().FindChild("close_button");
        musicoption = GetRoot().FindChild("musicoption");
        notificationoption = GetRoot().FindChild("notificationoption");
        soundoption = GetRoot().FindChild("soundoption");
        credit = GetRoot().FindChild("credit");
        UIEventListener.Get(back).onClick = (go) => {
            new UFAction("Action_ShowWindow").AddProp("currentShow", "UI_main01").Dispatch();
        };
        UIEventListener.Get(musicoption).onClick = (go) => {
            new UFAction("Action_ChangeMusicOption").Dispatch();
        };
        UIEventListener.Get(notificationoption).onClick = (go) => {
            new UFAction("Action_ChangeNotificationOption").Dispatch();
        };
        UIEventListener.Get(soundoption).onClick = (go) => {
            new UFAction("Action_ChangeSoundOption").Dispatch();
        };
        UIEventListener.Get(credit).onClick = (go) => {
            new UFAction("Action_ShowDialogWithAnim").AddProp("currentShow", "UI_credit").Dispatch();
        };
        // Subscribes after the handlers are set; the first sprites appear when the store emits as
        // the window opens.
        UFStore<SettingStore>.Instance.AddChangeListener(OnUpdate);
    }

    private IEnumerator OnUpdate(Dictionary<string, object> state)
    {
        // Each toggle shows the onjmp sprite when its flag is true and offjmp when it is false.
        // All three are set again on every update.
        if (GameContextModel.Instance.music_option)
        {
            musicoption.UISprite().spriteName = "onjmp";
        }
        else
        {
            musicoption.UISprite().spriteName = "offjmp";
        }
        if (GameContextModel.Instance.sound_option)
        {
            soundoption.UISprite().spriteName = "onjmp";
        }
        else
        {
            soundoption.UISprite().spriteName = "offjmp";
        }
        if (GameContextModel.Instance.notification_option)
        {
            notificationoption.UISprite().spriteName = "onjmp";
        }
        else
        {
            notificationoption.UISprite().spriteName = "offjmp";
        }
        yield return 0;
    }

    public override GameObject GetRoot()
    {
        return root;
    }
}
