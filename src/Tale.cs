/*
 * Controls the boss enemy: it chases the player at a fixed speed, is thrown back on contact or
 * when hit, and dies once its hitpoints reach zero. Motion is set directly on the Rigidbody
 * velocity each frame. enemyMode switches between chasing and a 0.125-second knockback curve
 * started by Knockback. PutDamage is the entry point for hurting it: each hit grants half a second
 * of invincibility, and on death it updates the player's score, swaps the music and sinks the
 * object before destroying it.
 */
using UnityEngine;
using DG.Tweening;

public class Tale : MonoBehaviour
{
    private Player player;
    public enum EnemyMode
    {
        Normal,
        Knockback
    };
    public EnemyMode enemyMode;
    private float knockbackTime;
    private float knockbackLength;
    private Vector3 knockbackDir;
    /// <summary>
    /// Eight hits of 1 kill it, or four hits of 2 while the player's powerTime is positive.
    /// </summary>
    private int hitpoint = 8;
    private Rigidbody rb;

    private SoundManager soundManager;
    private bool isInvincible;
    private bool isDead;

    private Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        isInvincible = false;
        enemyMode = EnemyMode.Normal;
        player = GameObject.FindWithTag("Player").transform.parent.gameObject.GetComponent<Player>();
        rb = GetComponent<Rigidbody>();

        soundManager = GameObject.Find("SoundManagerInstance").GetComponent<SoundManager>();
        animator = GetComponent<Animator>();
        isDead = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead)
        {
            // Velocity is held at zero while the death animation and sinking run.
            rb.velocity = Vector3.zero;
            return;
        }

        if (enemyMode == EnemyMode.Knockback)
        {
            knockbackTime += Time.deltaTime;
            if (knockbackTime > 0.125f)
            {
                enemyMode = EnemyMode.Normal;
                if (animator.GetInteger("mode") != 0)
                {
                    animator.SetInteger("mode", 0);
                }
            }
            else
            {
                float parameter = knockbackTime / 0.125f;
                // Cubic ramp: at 0.0625 s the parameter is 0.5 and power is 0.125, so a length of
                // 16 gives a speed of 2. Speed rises toward the full length just before the mode
                // ends.
                float power = parameter * parameter * parameter;
                rb.velocity = knockbackDir * knockbackLength * power;
            }
        }
        else
        {
            rb.velocity = Vector3.zero;
            Vector3 dir = (player.playerObject.transform.position - transform.position).normalized * 3.5f;

            if (player.isDead)
            {
                // After the player dies, the enemy moves away instead and stops once 15 units
                // separate them.
                dir = -dir;
                if (Vector3.Distance(player.playerObject.transform.position, transform.position) >= 15.0f)
                {
                    dir = Vector3.zero;
                }
            }

            rb.velocity = dir;
            // Skips LookRotation when there is no horizontal movement, so the current facing is
            // kept instead of using a zero direction.
            if (dir.x != 0 || dir.z != 0)
            {
                transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }
    }

    public void Knockback(Vector3 vec,float length)
    {
        enemyMode = EnemyMode.Knockback;
        knockbackDir = vec;
        // Resetting the timer restarts the curve, so a new knockback replaces any running one.
        knockbackTime = 0;
        knockbackLength = length;
    }

    public void OnCollisionStay(Collision col)
    {
        if (isDead)
        {
            return;
        }

        // Contacts are ignored during knockback, which limits player damage to one hit per bounce.
        if(enemyMode == EnemyMode.Knockback)
        {
            return;
        }

        if (col.gameObject.tag == "Enemy")
        {
            EnemyBase enemy = col.gameObject.GetComponent<EnemyBase>();
            if (enemy.isInvincible)
            {
                if (enemy.PutDamage(player.powerTime > 0 ? 2 : 1))
                {
                    GameObject particle = Instantiate(player.hitParticle, col.contacts[0].point, Quaternion.identity, col.gameObject.transform);
                    Destroy(particle, 1);
                }
            }
        }
        else if (col.gameObject.tag == "Player")
        {
            if (!player.isInvincible)
            {
                player.PutDamage(1);
                GameObject particle = Instantiate(player.hitParticle, col.contacts[0].point, Quaternion.identity, player.playerObject.transform);
                Destroy(particle, 1);
            }

            Vector3 vec = (transform.position - player.playerObject.transform.position).normalized;
            // y is set after normalising, so the push has a small upward part and is not unit
            // length.
            vec.y = 0.1f;
            Knockback(vec, 16);
        }
    }

    public bool PutDamage(int damage)
    {
        if (isDead)
        {
            return false;
        }

        if (isInvincible)
        {
            return false;
        }

        soundManager.PlaySE(SEList.Hit);

        hitpoint -= damage;
        // Any hit within 0.5 s of this one returns false and does nothing.
        isInvincible = true;
        DOVirtual.DelayedCall(0.5f, () =>
        {
            isInvincible = false;
        });

        if (hitpoint <= 0)
        {
            player.score++;
            player.BossCheer();
            player.UpdateUI();
            isDead = true;
            rb.isKinematic = true;
            // Disabling the collider stops further contacts and hits while the body waits to be
            // destroyed.
            GetComponent<Collider>().enabled = false;

            animator.SetInteger("mode", 2);

            soundManager.PlayBGM(BGMList.Stop);
            DOVirtual.DelayedCall(2.5f, () =>
            {
                transform.DOMoveY(-1, 1).SetEase(Ease.InCirc).OnComplete(() =>
                {
                    Destroy(gameObject);
                    // Normal music resumes only after the object is gone, which is also when
                    // SpawnManager's boss timer can run again.
                    soundManager.PlayBGM(BGMList.NormalBattle);
                });

            });

            return true;
        }

        Vector3 vec = (transform.position - player.playerObject.transform.position).normalized;
        // A surviving hit pushes harder (50) and slightly downward.
        vec.y = -0.1f;
        Knockback(vec, 50);

        return true;
    }
}
