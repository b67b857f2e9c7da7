// The engine's part: a builder for each scene the scripts load, making the objects that the scenes'
// scripts look up or are handed in public fields, wired as the scene would be.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Must run before the first LoadScene: Host looks the name up in its table when the load takes
    /// effect on the next frame, and a name that was never registered throws there.
    /// </summary>
    public static void Register()
    {
        Host.Register("Scenes/Title", () => Build(Title));
        Host.Register("Scenes/Config", () => Build(Config));
        Host.Register("Scenes/Credit", () => Build(Credit));
        Host.Register("Scenes/SampleScene", () => Build(SampleScene));
        // Gets only the SoundManagerInstance that Build adds to every scene.
        Host.Register("Scenes/TrialEnd", () => Build(() => { })); // its contents are not in the sources
    }

    // Every scene holds a SoundManagerInstance; the copy that arrives second destroys itself.
    static void Build(Action scene)
    {
        GameObject sound = Make("SoundManagerInstance");
        // Enum.GetNames lists the names in order of value, so the clip at index i is named after
        // the i-th SEList name.
        sound.AddComponent<SEManager>().seClip = Enum.GetNames<SEList>().Select(Clip).ToArray();
        // Stop (-1) is left out, so each remaining value indexes its own clip: BossBattle, value
        // 3, gives bgmClip[3] named "BossBattle".
        sound.AddComponent<SoundManager>().bgmClip = Enum.GetValues<BGMList>().Where(b => b >= 0).Select(b => Clip(b.ToString())).ToArray();
        // The scene's own objects are made after the sound objects, so they come later in
        // GameObject.all.
        scene();
    }

    static void Title()
    {
        Title title = Make("Title").AddComponent<Title>();
        // Starts fully opaque black.
        title.fadeRect = Fade(1);
        // The EventSystem moves Vertical through active Buttons and Sliders in the order they were
        // made, so these four lines set the menu order Start, Config, Credit, Exit.
        title.firstSelect = Button("Start", title.onStart);
        Button("Config", title.onConfig);
        Button("Credit", title.onCredit);
        Button("Exit", title.onExit);
    }

    static void Config()
    {
        Config config = Make("Config").AddComponent<Config>();
        config.fadeRect = Fade(1);
        // The sliders are made before the buttons, so the order is BGM, SE, Decide, Cancel. A
        // slider starts at 0, and Horizontal moves it by 0.1.
        config.bgmSlider = Slider("BGM", config.BGMChange);
        config.seSlider = Slider("SE", config.SEChange);
        Button("Decide", config.onDecide);
        Button("Cancel", config.onCancel);
        config.firstSelect = config.bgmSlider.gameObject;
    }

    static void Credit() => Make("Credit").AddComponent<Credit>().fadeRect = Fade(1);

    static void SampleScene()
    {
        Make("Main Camera", new Vector3(0, 5, -5)).AddComponent<Camera>();

        Player player = Make("Player").AddComponent<Player>();
        // Siono must be a child of the Player object and tagged "Player": WeaponHit finds it by
        // that tag and takes the Player component from its parent.
        GameObject siono = Make("Siono", Vector3.zero, player.transform, "Player");
        siono.AddComponent<Animator>();
        // With drag 20, each 0.02 s physics step keeps max(0, 1 - 20 * 0.02) = 0.6 of the
        // velocity.
        siono.AddComponent<Rigidbody>().drag = 20f;
        siono.AddComponent<Collider>();
        Make("Mesh", Vector3.zero, siono.transform).AddComponent<SkinnedMeshRenderer>();
        Make("Bat", Vector3.zero, siono.transform, "Weapon");
        // One texture per FaceType name, in order of value, leaving out the last.
        siono.AddComponent<Siono>().faceTex = Enum.GetNames<Siono.FaceType>().SkipLast(1).Select(n => new Texture { name = n }).ToArray();
        GameObject weaponHit = Make("WeaponHitBox", Vector3.zero, siono.transform, "WeaponHit");
        // As a child of Siono, the hit box follows it. Its trigger radius of 1.5 meets a zombie
        // (0.5) when the centres on the ground plane are under 2 apart, and the Tale (1) when they
        // are under 2.5 apart.
        Collider reach = weaponHit.AddComponent<Collider>();
        reach.isTrigger = true;
        reach.radius = 1.5f;
        weaponHit.AddComponent<WeaponHit>();

        player.scoreBoard = Make("ScoreBoard").AddComponent<Text>();
        player.gameOverText = Banner("GameOverText");
        player.cheerEffect = Banner("CheerEffect");
        Make("CheerEffectText", Vector3.zero, player.cheerEffect.transform).AddComponent<Text>();
        player.cheerMessage = Banner("CheerMessage");
        Make("CheerMessageText", Vector3.zero, player.cheerMessage.transform).AddComponent<Text>();
        player.taleEffect = Banner("TaleEffect");
        // Alpha 0: starts clear.
        player.fadeRect = Fade(0).gameObject;
        player.hitParticle = Prefab("HitParticle");

        SpawnManager spawn = Make("SpawnManager").AddComponent<SpawnManager>();
        // Enemy points lie 8 from the origin and item points 3, e.g. EnemyPoint1 at (8, 0, 0) and
        // ItemPoint2 at (0, 0, -3). The SpawnManager sits at the origin, so these world positions
        // equal the local ones.
        Vector3[] around = { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1) };
        for (int i = 0; i < around.Length; i++)
        {
            Make("EnemyPoint" + i, around[i] * 8, spawn.transform);
            Make("ItemPoint" + i, around[i] * 3, spawn.transform);
        }
        spawn.bossPosition = Make("BossPosition", new Vector3(0, 0, 10)).transform;
        spawn.particlePfb = Prefab("SpawnParticle");
        // A component added to an inactive prefab gets no Awake. Each clone gets its Awake when
        // Instantiate activates it.
        spawn.pfb = Enemy("Zombie", 0.5f);
        spawn.pfb.AddComponent<EnemyBase>();
        spawn.bossPfb = Enemy("Tale", 1f);
        spawn.bossPfb.AddComponent<Tale>();
        // One coin prefab per CoinType value, in order of value.
        spawn.coinPfb = Enum.GetValues<Coin.CoinType>().Select(Coin).ToArray();
    }

    /// <summary>
    /// The parent is set before the position, so position is a world position: under a parent at
    /// (1, 0, 0), (8, 0, 0) stores a local offset of (7, 0, 0).
    /// </summary>
    static GameObject Make(string name, Vector3 position = default, Transform parent = null, string tag = "Untagged")
    {
        // The constructor appends the object to GameObject.all, whose order decides FindWithTag's
        // first match and the selection order.
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        g.transform.position = position;
        return g;
    }

    // A prefab is an inactive object; its clones are active.
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        // While inactive, it gets no messages and is skipped by Find, FindWithTag and physics.
        GameObject g = Make(name, Vector3.zero, null, tag);
        g.SetActive(false);
        return g;
    }

    static GameObject Enemy(string name, float radius)
    {
        GameObject g = Prefab(name, "Enemy");
        g.AddComponent<Rigidbody>();
        g.AddComponent<Animator>();
        g.AddComponent<Collider>().radius = radius;
        return g;
    }

    static GameObject Coin(Coin.CoinType type)
    {
        GameObject g = Prefab(type + "Coin");
        g.AddComponent<Coin>().type = type;
        // A trigger, so touching it sends OnTriggerEnter rather than collision messages.
        g.AddComponent<Collider>().isTrigger = true;
        return g;
    }

    /// <summary>
    /// A bare clip; AudioSource writes out only its name.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    static Image Fade(float alpha)
    {
        Image fade = Make("FadeRect").AddComponent<Image>();
        fade.color = new Color(0, 0, 0, alpha);
        return fade;
    }

    static GameObject Banner(string name)
    {
        GameObject g = Make(name);
        g.AddComponent<RectTransform>();
        return g;
    }

    static GameObject Button(string name, Action click)
    {
        GameObject g = Make(name);
        // The EventSystem calls this on Submit while the button is selected.
        g.AddComponent<Button>().onClick = click;
        return g;
    }

    static Slider Slider(string name, Action change)
    {
        Slider slider = Make(name).AddComponent<Slider>();
        // The new value is not passed on; change is called with no argument, and only when the
        // clamped value differs from the old one.
        slider.onValueChanged = value => change();
        return slider;
    }
}
