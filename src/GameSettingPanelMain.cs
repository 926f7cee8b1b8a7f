/*
 * Start calls a registration method with an empty body, so running this component changes no
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using LitJson;
using UnityEngine.Networking;

public class GameSettingPanelMain : MonoBehaviour
{
    void Start()
    {
        SettingPanelRegistHandler();
    }

    void SettingPanelRegistHandler()
    {
        
    }
}
