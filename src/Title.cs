/*
 * Runs the title screen: it fades in, hides and locks the cursor, loads saved BGM and SE volumes
 * from an ini file, and starts the title music. Every menu handler goes through ChangeScene.
 * ChangeScene accepts only the first press, stops the music, waits half a second and fades to
 * black over 0.75 seconds. It then loads the named scene or, for null, quits. Update keeps a menu
 * item selected and quits at once on Cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Runtime.InteropServices;
using System.Text;
using System;
using UnityEngine.SceneManagement;

public class Title : MonoBehaviour
{
    /// <summary>
    /// Windows ini-file functions from kernel32, used to read the volume settings.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, StringBuilder lpReturnedstring, int nSize, string lpFileName);
    [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
    private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

    public GameObject firstSelect;
    public Image fadeRect;
    public bool isPushed;
    /// <summary>
    /// Static, so its value survives scene loads. When it is set, Start skips reading the ini once
    /// and clears it.
    /// </summary>
    public static bool beforeConfigFlag = false;

    SoundManager soundManager;

    void Start()
    {
        isPushed = false;
        fadeRect.gameObject.SetActive(true);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        EventSystem.current.SetSelectedGameObject(firstSelect);
        fadeRect.GetComponent<Image>().DOColor(new Color(0, 0, 0, 0), 1);

        soundManager = GameObject.Find("SoundManagerInstance").GetComponent<SoundManager>();
        if (!beforeConfigFlag)
        {
            GetIni();
        }
        else
        {
            beforeConfigFlag = false;
        }
        soundManager.PlayBGM(BGMList.Title);
    }

    private void GetIni()
    {
        StringBuilder temp = new StringBuilder();
        temp.Capacity = 256;

        // The settings file lives in a folder under the user's Documents, and the folder is
        // created if it is missing.
        string fPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)+"/evmera";
        if (!System.IO.Directory.Exists(fPath))
        {
            System.IO.Directory.CreateDirectory(fPath);
        }
        fPath += "/sotd.ini";

        // A missing key or file falls back to "1.0". The invariant culture makes the dot parse as
        // a decimal point in every locale.
        GetPrivateProfileString("sotd", "BGM", "1.0", temp, temp.Capacity, fPath);
        soundManager.SetBGMVolume(float.Parse(temp.ToString(), System.Globalization.CultureInfo.InvariantCulture));

        temp = new StringBuilder();
        temp.Capacity = 256;

        GetPrivateProfileString("sotd", "SE", "1.0", temp, temp.Capacity, fPath);
        soundManager.SetSEVolume(float.Parse(temp.ToString(), System.Globalization.CultureInfo.InvariantCulture));
    }

    public void onStart()
    {
        ChangeScene("SampleScene");
    }

    public void onConfig()
    {
        ChangeScene("Config");
    }

    public void onCredit()
    {
        ChangeScene("Credit");
    }

    public void onExit()
    {
        ChangeScene(null);
    }

    public void ChangeScene(string sceneName)
    {
        if (isPushed)
        {
            return;
        }
        // Set before any tween starts, so further presses during the 1.25 s fade are ignored.
        isPushed = true;

        soundManager.PlaySE(SEList.Decide);
        if (sceneName == null)
        {
            soundManager.PlayBGM(BGMList.Stop);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                fadeRect.GetComponent<Image>().DOColor(new Color(0, 0, 0, 1), 0.75f).OnComplete(() =>
                {
                    Application.Quit();
                });
            });
        }
        else
        {
            soundManager.PlayBGM(BGMList.Stop);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                fadeRect.GetComponent<Image>().DOColor(new Color(0, 0, 0, 1), 0.75f).OnComplete(() =>
                {
                    // Scene names are resolved under the Scenes folder, for example
                    // "Scenes/Config".
                    SceneManager.LoadScene("Scenes/" + sceneName);
                });
            });
        }
    }

    public void Update()
    {
        // Cancel quits immediately, without the fade that onExit uses.
        if (Input.GetButton("Cancel"))
        {
            Application.Quit();
        }
        // Reselects the first item whenever nothing is selected, so keyboard or gamepad navigation
        // always has a focus.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(firstSelect);
        }
    }
}
