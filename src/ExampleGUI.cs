using System.Collections.Generic;
using UnityEngine;

public class ExampleGUI : MonoBehaviour
{
    private int nr_buttons = 19;
    void OnGUI()
    {
        int button = 0;

        //button url setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "setServerURL" ) )
        {
            Sway.setServerURL("http://sdkapidev.analytics.example:9999");
        }
        
        //button language setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "setGameLanguage" ) )
        {
            Sway.setGameLanguage("en");
        }
        
        //button user id setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "setUserID/IAM/Push" ) )
        {
            Sway.setUserID("demo_user");
            Sway.setIAM("1234");
        }
        
        //button sub user id setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "setSubUserID 11" ) )
        {
            Sway.setSubUserID("11");

#if UNITY_ANDROID && !UNITY_EDITOR
            if(!UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_CALENDAR))
            {
                Debug.Log("Request Permission WRITE_CALENDAR");

                UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_CALENDAR,
                    () => {
                        Debug.Log("Request for WRITE_CALENDAR permission succeed.");
                    },
                    () => {
                        Debug.Log("Request for WRITE_CALENDAR permission failed.");
                    });
            }
            else
            {
                Debug.Log("You have already have WRITE_CALENDAR permission.");
            }
#endif
        }
        
        //button sub user id setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "setSubUserID 22" ) )
        {
            Sway.setSubUserID("22");
        }

        //check IAM
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "checkIAM" ) )
        {
            Debug.Log("checkIAM: " + Sway.checkIAM());
        }
        
        //enable/disable action
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "disableAction" ) )
        {
            Sway.disableAction("hc_legendaryweaponpack_01");
        }
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "enableAction" ) )
        {
            Sway.enableAction("hc_legendaryweaponpack_01");
        }
        
        //button simple event send
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "Track Revenue Event" ) )
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("product", "daily_30");
            parameters.Add("revenue", "14.99");
            Sway.trackEvent("iap", parameters);
        }
        
        //button complex event send
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "Track Map Event" ) )
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("id", "5");
            parameters.Add("chapter_id", "2");
            parameters.Add("ver", "1.3.0");
            parameters.Add("user_platform_id", "player@mail.example");
            parameters.Add("user_id", "abcdefg");
            parameters.Add("sub_user_id", "sub123");
            parameters.Add("lv", "1");
            parameters.Add("exp", "1234");
            parameters.Add("cash1", "1004");
            parameters.Add("rs1", "1");
            parameters.Add("rs2", "2");
            parameters.Add("rs3", "3");
            parameters.Add("rs4", "4");
            parameters.Add("clr1", "4");
            parameters.Add("hero_in", "[{\"name\":\"Mona\",\"star\":3}]");
            Sway.trackEvent("stage_beg", parameters);
        }
        
        //button send timed event begin
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "Track Timed Event Begin" ) )
        {
            //timed event send begin, without event root params
            Sway.trackTimedEventBegin("stage_end1", null, false);

            //timed event send begin again, with some event root params
            Dictionary<string, string> parameters2 = new Dictionary<string, string>();
            parameters2.Add("id", "11");
            parameters2.Add("ver", "1.3.0");
            Sway.trackTimedEventBegin("stage_end2", parameters2, false); //no send event root params, because sent before
        }
        
        //button send timed event append
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "Track Timed Event Append" ) )
        {
            //timed event send append
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("atk1", "{\"skill\":\"블리자드\", \"deal\":100}");
            parameters.Add("atk2", "{\"skill\":\"이크\", \"deal\":100}");

            parameters.Add("postback", "12");//postback appended only
            parameters.Add("_encode", "atk1,atk2");
            Sway.trackTimedEventAppend("stage_end1", parameters); //no send event root params, because sent before
        }
        
        //button send timed event end
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "Track Timed Event End" ) )
        {
            //timed event send end
            Dictionary<string, string> parameters1 = new Dictionary<string, string>();
            parameters1.Add("result", "win");
            
            Dictionary<string, string> parameters2 = new Dictionary<string, string>();
            parameters2.Add("result", "lose");
                
            Sway.trackTimedEventEnd("stage_end1", parameters1);
            Sway.trackTimedEventEnd("stage_end2", parameters2);
        }
        
        //get push registrationId
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "get push registrationId" ) )
        {
            string registrationId = Sway.getPushRegistrationId();
            Debug.Log("PushRegistrationId is '" + registrationId + "'");
        }
        
        //get push setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "get Push Setting" ) )
        {
            string setting = Sway.getPushSettingString();
            Debug.Log("PushSetting is '" + setting + "'");
        }
          
        //set push setting
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "set Push Setting" ) )
        {
            Dictionary<string, string> pushSetting = new Dictionary<string, string>();
            pushSetting.Add("ads", "1");
            pushSetting.Add("ads_sleep", "0");
            pushSetting.Add("local_a", "0");
            pushSetting.Add("local", "1");
            Sway.setPushSetting(pushSetting);
        }
        
        //send notification
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "send notification after 10, 20, 30, 40 seconds" ) )
        {
            //send 10, 30, 60, 90 seconds later
            Sway.sendNotification("local", "Schedule 1 local Push", "Hello World!", "abcdefg", null, 10, 1, 2);
            Sway.sendNotification("local", "Schedule 2 local Push", "Hello World!", "abcdefg", null, 30, 2, 1);
            Sway.sendNotification("local", "Schedule 3 local Push", "Hello World!", "abcdefg", null, 60, 3, 0);
            Sway.sendNotification("local", "Schedule 4 local Push", "Hello World!", "abcdefg", null, 90, 4, 0);
        }
        
        //cancel notification
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "cancel 20, 30sec notification" ) )
        {
            Sway.cancelNotification(2);
            Sway.cancelNotification(3);
        }
        
        //cancel notification
        if ( GUI.Button( new Rect( 0, Screen.height * button++ / nr_buttons, Screen.width, Screen.height / nr_buttons ), "cancel All notification" ) )
        {
            Sway.cancelAllNotification();
        }
   }
}
