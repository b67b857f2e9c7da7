using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Credit : MonoBehaviour
{
    // ドアの取得用
    public Image fadeRect;

    // 多押し防止用
    private bool isPushed;

    // Start is called before the first frame update
    void Start()
    {
        // フェード用の画像の有効化
        fadeRect.gameObject.SetActive(true);

        // マウスの表示を消す
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Confined;

        // 暗転具合を1秒かけて透明にする
        fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 0.0f), 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // 決定・キャンセルボタンが押された場合の処理
        if (!isPushed && (Input.GetButton("Submit") || Input.GetButton("Cancel")))
        {
            // GetButton stays true on every frame while the button is held. Setting the flag first
            // means only one fade and one scene load are started.
            isPushed = true;

            // フェードドアの開始
            fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), 1.0f).OnComplete(() =>
            {
                // タイトルへ移動
                SceneManager.LoadScene("Scenes/Title");
            });
        }
    }
}
