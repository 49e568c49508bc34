/*
 * Handles the settings actions. Each toggle flips one flag on GameContextModel and emits a change
 * so SettingHolder redraws its sprites. Opening the window also emits, so the sprites start out
 * current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingStore : UFStore<SettingStore>
{
	public SettingStore()
	{
	}

    public override IEnumerator Execute(UFAction action)
    {
        switch(action.Type)
        {
            case "Action_HandleViewInside_UI_setting01":
                AndroidJavaManager.ShowFeatureView();
                yield return EmitChange();
                break;
            case "Action_ChangeMusicOption":
                GameContextModel.Instance.music_option = !GameContextModel.Instance.music_option;
                // Turning music on starts the start-menu music and turning it off stops its loop,
                // so playback follows the flag at once.
                if (GameContextModel.Instance.music_option)
                {
                    SoundManager.Instance.PlayStartMenu();
                }
                else
                {
                    SoundManager.Instance.StopLoop(SoundManager.Instance.m_startmenu);
                }
                yield return EmitChange();
                break;
            case "Action_ChangeSoundOption":
                GameContextModel.Instance.sound_option = !GameContextModel.Instance.sound_option;
                yield return EmitChange();
                break;
            case "Action_ChangeNotificationOption":
                GameContextModel.Instance.notification_option = !GameContextModel.Instance.notification_option;
                // Of the three flags, only notification_option is written to PlayerPrefs here, and
                // Save writes it out immediately.
                PlayerPrefs.SetInt("notification_option", GameContextModel.Instance.notification_option ? 1 : 0);
                PlayerPrefs.Save();
                yield return EmitChange();
                break;
        }
    }

    public override Dictionary<string, object> GetInitState()
    {
        return new Dictionary<string, object>();
    }
}
