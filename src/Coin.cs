/*
 * Makes a pickup that spins about the vertical axis. When a collider tagged Player enters its
 * trigger, it plays a pickup sound, destroys itself and gives the Player found at Start a capped
 * bonus chosen by coin type. A matching voice plays half a second later, and the Player UI
 * refreshes at once.
 */
using DG.Tweening;
using UnityEngine;

public class Coin : MonoBehaviour
{
    public enum CoinType
    {
        Life,
        Speed,
        Power
    }

    // 回転用の時間
    private float time;

    // コインの種類の取得
    public CoinType type;

    // プレイヤーの取得用
    private Player player;

    // Start is called before the first frame update
    void Start()
    {
        // The Player component is read from the parent of the tagged object, so that object must
        // have a parent carrying Player. If no object has the tag, this line throws.
        player = GameObject.FindWithTag("Player").transform.parent.gameObject.GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        // 回転
        time += Time.deltaTime;
        // At 180 degrees per second, the coin makes one turn every 2 seconds.
        transform.rotation = Quaternion.Euler(0, time * 180.0f, 0);
    }

    // プレイヤーに取得された場合
    public void OnTriggerEnter(Collider other)
    {
        // プレイヤーが取ったなら
        if(other.gameObject.tag == "Player")
        {
            // 効果音の再生
            player.soundManager.PlaySE(SEList.Item);
            // 自分自身を削除
            Destroy(gameObject);
            // 取得したコインの音声
            SEList voice = SEList.Cancel;

            // コインによって処理を分岐
            switch (type)
            {
                // 体力
                case CoinType.Life:
                    voice = SEList.LifeUp;
                    player.hitpoint += 3;
                    // Health is capped at 5; for example, 4 + 3 = 7 becomes 5.
                    if(player.hitpoint > 5)
                        player.hitpoint = 5;
                    break;

                // 速度
                case CoinType.Speed:
                    voice = SEList.SpeedUp;
                    player.speedTime += 60;
                    // Same cap pattern as the other bonuses; for example, 150 + 60 = 210 becomes
                    // 179.
                    if(player.speedTime > 179)
                        player.speedTime = 179;
                    break;

                // パワー
                case CoinType.Power:
                    voice = SEList.PowerUp;
                    player.powerTime += 60;
                    if(player.powerTime > 179)
                        player.powerTime = 179;
                    break;
            }

            // 音声の再生
            DOVirtual.DelayedCall(0.5f, () =>
            {
                player.soundManager.PlaySE(voice);
            });

            // 体力以外時間なので表示を更新する
            player.UpdateUI();
        }
    }
}
