using UnityEngine;

/// <summary>
/// The bat's hit box: live only in the swing, it hurts the enemy it touches (2 with power, else 1).
/// </summary>
public class WeaponHit : MonoBehaviour
{
    // プレイヤーの取得用
    private Player player;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindWithTag("Player").transform.parent.gameObject.GetComponent<Player>();
    }

    // 敵に当たった場合
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != "Enemy")
        {
            return;
        }

        int damage = player.powerTime > 0.0f ? 2 : 1;
        EnemyBase enemy = other.gameObject.GetComponent<EnemyBase>();
        Tale tale = other.gameObject.GetComponent<Tale>();

        // ダメージが通った場所にヒットエフェクトを出す
        if (enemy ? enemy.PutDamage(damage) : tale && tale.PutDamage(damage))
        {
            GameObject effect = Instantiate(player.hitParticle, other.transform.position, Quaternion.identity, other.transform);
            Destroy(effect, 1.0f);
        }
    }
}
