/*
 * Runs a volume settings screen. Start fades the screen in, finds the SoundManager by object name,
 * loads both sliders from it and plays the Intermission BGM. Slider callbacks push changes
 * straight into the SoundManager. Deciding writes both volumes to an ini file under Documents
 * through the Win32 kernel32 profile functions, so saving works only on Windows. Cancelling,
 * either from the button or from the held Cancel input, fades out and loads Title without saving.
 * The isPushed flag keeps these actions from overlapping.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Config : MonoBehaviour
{
    // 初期選択肢
    public GameObject firstSelect;

    // ドアの取得用
    public Image fadeRect;

    // 多押し用
    public bool isPushed;

    // 音声の取得
    private SoundManager soundManager;

    // UIの取得用
    public Slider bgmSlider;
    public Slider seSlider;
    
    // 外部dllのインポート
    [DllImport("kernel32.dll")]
    private static extern int GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedstring, int nSize, string lpFileName);
    [DllImport("kernel32.dll")]
    private static extern int WritePrivateProfileString(string lpApplicationName, string lpKeyName, string lpstring, string lpFileName);

    // BGMを変更する
    public void BGMChange()
    {
        // Applies every slider change with no equality check.
        soundManager.SetBGMVolume(bgmSlider.value);
    }

    // SEを変更する
    public void SEChange()
    {
        // 同じ値なら再生しない
        if (soundManager.GetSEVolume() == seSlider.value) return;

        // Plays a random SE to preview the new volume. The check above means a slider value equal
        // to the stored volume, such as the one Start assigns, plays nothing.
        soundManager.SetSEVolume(seSlider.value);
        // ランダムでSEを再生する
        soundManager.PlaySERandom();
    }

    // 現在の音量を保存する
    public void Save()
    {
        // ファイルのパスの取得
        string  path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments)
            + "/evmera/sotd.ini";
        // Invariant culture keeps the decimal point a period, so 0.5 is written as "0.5" under any
        // locale. Both keys go in the "sotd" section.
        WritePrivateProfileString("sotd", "BGM", soundManager.GetBGMVolume().ToString(System.Globalization.CultureInfo.InvariantCulture), path);
        WritePrivateProfileString("sotd", "SE", soundManager.GetSEVolume().ToString(System.Globalization.CultureInfo.InvariantCulture), path);
    }

    // Start is called before the first frame update
    void Start()
    {
        // 多押し防止用
        isPushed = false;

        // フェード用の画像の有効化
        fadeRect.gameObject.SetActive(true);

        // マウスの表示を消す
        Cursor.visible = false;
        // Confined keeps the hidden cursor inside the game window.
        Cursor.lockState = CursorLockMode.Confined;

        // 初期選択肢の設定
        EventSystem.current.SetSelectedGameObject(firstSelect);
        // 暗転具合を0.75秒かけて透明にする
        fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.75f);
        
        // サウンドマネージャーの取得
        soundManager = GameObject.Find("SoundManagerInstance").GetComponent<SoundManager>();

        // スライダーの初期値をサウンドマネージャーから設定する
        bgmSlider.value = soundManager.GetBGMVolume();
        // This must run after the SoundManager lookup above, or soundManager is still null.
        seSlider.value = soundManager.GetSEVolume();

        // BGM再生
        soundManager.PlayBGM(BGMList.Intermission);
    }

    // Update is called once per frame
    void Update()
    {
        // キャンセルボタンが押された場合の処理
        if (Input.GetButton("Cancel"))
        {
            // キャンセルボタンと同じ処理
            onCancel();
        }

        // 何も選択してなければ初期選択肢を入れる
        if(EventSystem.current.currentSelectedGameObject == null)
        {
            // 初期選択肢の設定
            EventSystem.current.SetSelectedGameObject(firstSelect);
        }
    }

    // 「閉じる」が押された場合
    public void onCancel()
    {
        // Update calls this on every frame the Cancel input is held, so this guard lets the fade
        // and scene load start only once.
        if (isPushed)
        {
            return;
        }
        // The flag is never cleared here, because the scene is replaced when the fade completes.
        isPushed = true;

        // サウンド再生
        soundManager.PlaySE(SEList.Cancel);

        // BGM停止
        soundManager.PlayBGM(BGMList.Stop);

        // 0.5秒後
        DOVirtual.DelayedCall(0.5f, () =>
        {
            // 暗転具合を0.75秒かけて不透明にする
            fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), 0.75f).OnComplete(() =>
            {
                // タイトルで設定ファイルを読み直さない
                Title.beforeConfigFlag = true;
                // タイトルへ移動
                SceneManager.LoadScene("Scenes/Title");
            });
        });
    }

    // 「決定」が押された場合
    public void onDecide()
    {
        // 二重押し防止
        if(isPushed)
        {
            return;
        }
        // While a cancel fade is running, isPushed is already true, so deciding cannot save during
        // the transition.
        isPushed = true;

        // 音声を保存
        Save();

        // サウンド再生
        soundManager.PlaySE(SEList.Decide);

        // フラグ解除
        isPushed = false;
    }
}
