/*
 * Drives the arena's spawning from Update using three independent timers. Enemies are topped up
 * every 2.5 seconds to a cap that grows with the player's level, a coin is placed every 15 seconds
 * while fewer than two exist, and a boss arrives after 90 seconds without one. Start sorts the
 * child transforms into enemy and item spawn points and creates a root object to parent each kind.
 * Update counts those roots' children to decide what to spawn. Enemy and boss spawns show a
 * particle first and create the object one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpawnManager : MonoBehaviour
{
    private List<Transform> spawnPosition = new List<Transform>();
    private List<Transform> itemSpawnPosition = new List<Transform>();
    public Transform bossPosition;
    private Transform enemyParent;
    private Transform itemParent;
    private Transform bossParent;
    public GameObject particlePfb;
    public GameObject pfb;
    public GameObject bossPfb;
    public GameObject[] coinPfb;
    private Player player;

    private float time;
    private float itemTime;
    private float bossTime;

    /// <summary>
    /// Indices of the last three item positions used, so a new coin avoids them.
    /// </summary>
    private Queue<int> beforeCoin = new Queue<int>();

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform position = transform.GetChild(i);
            // Children whose names start with 'I' are item points; every other child is an enemy
            // point.
            if (position.name[0] == 'I')
            {
                itemSpawnPosition.Add(position);
                continue;
            }
            spawnPosition.Add(position);
        }

        GameObject root = new GameObject("EnemyRoot");
        enemyParent = root.transform;

        root = new GameObject("ItemRoot");
        itemParent = root.transform;

        root = new GameObject("bossRoot");
        bossParent = root.transform;

        player = GameObject.FindWithTag("Player").transform.parent.gameObject.GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        // The timer runs only while no Tale sits under the boss root and resets while one does. A
        // dead boss stays under the root until it is destroyed.
        if (!bossParent.GetComponentInChildren<Tale>())
        {
            bossTime += Time.deltaTime;
            if (bossTime > 90f)
            {
                bossTime = 0f;
                BossSpawn();
            }
        }
        else
        {
            bossTime = 0;
        }

        // itemTime is not reset when the cap is reached, so it resumes from where it paused.
        if (itemParent.childCount < 2)
        {
            itemTime += Time.deltaTime;
            if (itemTime > 15f)
            {
                itemTime = 0f;
                ItemSpawn();
            }
        }

        time += Time.deltaTime;
        if (time > 2.5f)
        {
            time = 0f;
            if (enemyParent.childCount < player.level + 5)
            {
                // Instantiation is delayed by a second, so childCount does not change during this
                // loop. With level 2 and three enemies present, 2 + 5 - 3 = 4 enemies are queued.
                for(int i=0;i< player.level + 5 - enemyParent.childCount; i++){
                    Spawn();
                }
            }
        }
    }

    public void BossSpawn()
    {
        GameObject particle = Instantiate(particlePfb, bossPosition.position, Quaternion.identity);
        player.soundManager.PlayBGM(BGMList.Stop);
        DOVirtual.DelayedCall(1f, () =>
        {
            player.soundManager.PlayBGM(BGMList.BossBattle);
            Instantiate(bossPfb, bossPosition.position, Quaternion.identity, bossParent);
            particle.transform.DOMoveY(-1f, 0.5f).SetEase(Ease.OutCirc).OnComplete(() =>
            {
                Destroy(particle);
            });
        });
    }
    
    public void Spawn()
    {
        // The index is captured by the delayed callback, so the particle and the enemy use the
        // same point.
        int i = Random.Range(0, spawnPosition.Count);
        GameObject particle = Instantiate(particlePfb, spawnPosition[i].position, Quaternion.identity);
        DOVirtual.DelayedCall(1f, () =>
        {
            Instantiate(pfb, spawnPosition[i].position, Quaternion.identity, enemyParent);
            particle.transform.DOMoveY(-1f, 0.5f).SetEase(Ease.OutCirc).OnComplete(() =>
            {
                Destroy(particle);
            });
        });
    }

    public void ItemSpawn()
    {
        int i = Random.Range(0, itemSpawnPosition.Count);

        // Walks forward, wrapping to 0, to the first index not among the recent three.
        while (beforeCoin.Contains(i))
        {
            i++;
            if(i >= itemSpawnPosition.Count)
            {
                i = 0;
            }
        }

        beforeCoin.Enqueue(i);
        if(beforeCoin.Count > 3)
        {
            beforeCoin.Dequeue();
        }

        // Picks one of the first three coin prefabs, so coinPfb needs at least three entries.
        Instantiate(coinPfb[Random.Range(0,3)], itemSpawnPosition[i].position, Quaternion.identity, itemParent);
    }
}
