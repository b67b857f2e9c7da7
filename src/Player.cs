/*
 * Runs the player side of a round: physics movement, a smoothed follow camera, attacks through an
 * integer "mode" on the Animator, hit points with brief invincibility, pause, game over and a
 * timed end of play. Behaviour branches on playerMode for game flow and on the Animator's mode,
 * where an attack sets 2 and enables the weapon hitbox, damage sets 3 and death sets 4. Enemies
 * call PutDamage, read powerTime, isDead and isInvincible, and raise score, calling Cheer when it
 * reaches nextScore so that the next threshold comes from the cheer table. Many steps are delayed
 * with DOTween calls, which pausing also freezes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Player : MonoBehaviour {
	
	public enum PlayerMode : int {
		None,
        Playing,
        GameOver,
        Pausing
	}

	private const float CAMERA_Y = 5.0f;
	private const float CAMERA_Z = -5.0f;

	/// <summary>
	/// Playing allows input; GameOver waits for a button to return to the title; None ignores input
	/// while a scene fade runs; Pausing freezes time.
	/// </summary>
	private PlayerMode playerMode;
	
	/// <summary>
	/// A force per axis applied in FixedUpdate, not a velocity; it is raised by half while
	/// speedTime runs.
	/// </summary>
	private float speed = 200.0f;
	
	/// <summary>
	/// Found by tag in Start; that object, not the one holding this component, carries the Animator
	/// and Rigidbody and is what moves.
	/// </summary>
	[HideInInspector]
	public GameObject playerObject;
	[HideInInspector]
	public GameObject cameraObject;
	[HideInInspector]
	public GameObject weaponObject;
	public GameObject hitParticle;

	Animator animator;

	public bool isInvincible;
	public bool isDead;

	private Rigidbody rb;
	
	public int hitpoint;
	/// <summary>
	/// Seconds left on the power and speed buffs; they only count down while Playing.
	/// </summary>
	public float powerTime = 0.0f;
    public float speedTime = 0.0f;

	public GameObject fadeRect;
	public GameObject gameOverText;
	public GameObject testPfb;

	public SoundManager soundManager;

	public int score;
	/// <summary>
	/// Kill count at which Cheer fires next; it starts at 10 and each Cheer replaces it from the
	/// table.
	/// </summary>
	public int nextScore;

	public Text scoreBoard;

	public int level;

	public GameObject cheerEffect;
    public GameObject taleEffect;
    public GameObject cheerMessage;
    public int cheerIndex = 0;

	public float trial_Timer;

    /// <summary>
    /// One cheer entry: message text, voice clip, and the kill count that becomes the next
    /// threshold once this entry is shown.
    /// </summary>
    public struct CheerData {
        public string text;
        public SEList se;
        public int nextScore;

        public CheerData (string text_, SEList se_, int nextScore_){
            text = text_;
            se = se_;
            nextScore = nextScore_;
        }
    }

    List<CheerData> cheerData;

	// Use this for initialization
	void Start () {
		trial_Timer = 0.0f;
		score = 0;
		cheerIndex = 0;
		nextScore = 10;
		level = 0;
		powerTime = 0.0f;
        speedTime = 0.0f;
		hitpoint = 5;
		isInvincible = false;
		playerMode = PlayerMode.Playing;
		playerObject = GameObject.FindWithTag("Player");
		cameraObject = GameObject.Find("Main Camera");
		animator = playerObject.GetComponent<Animator>();
		rb = playerObject.GetComponent<Rigidbody>();
		weaponObject = GameObject.FindWithTag("WeaponHit");
		soundManager = GameObject.Find("SoundManagerInstance").GetComponent<SoundManager>();
		soundManager.PlayBGM(BGMList.NormalBattle);
		gameOverText.SetActive(false);
		UpdateUI();
		isDead = false;

        // Entries are used in order, one per threshold reached; the last one has a very large
        // threshold.
        cheerData = new List<CheerData>();
        cheerData.Add(new CheerData("たぶんわたし クリケットの才能がある！", SEList.CheerMes0, 20));
        cheerData.Add(new CheerData("はいどーも！\u3000ふぁっきゅー！", SEList.CheerMes1, 50));
        cheerData.Add(new CheerData("かゆうま日記を 私は 書く！", SEList.CheerMes2, 100));
        cheerData.Add(new CheerData("耐えて 生き抜け！", SEList.CheerMes3, 150));
        cheerData.Add(new CheerData("ふくらはぎ！", SEList.CheerMes4, 200));
        cheerData.Add(new CheerData("わたしこそ 万夫不当の 豪傑よ！", SEList.CheerMes5, 250));
        cheerData.Add(new CheerData("第三次世界大戦だ！", SEList.CheerMes6, 300));
        cheerData.Add(new CheerData("感染しても 出勤する！ みんな がんばってる！", SEList.CheerMes7, 500));
        cheerData.Add(new CheerData("大阪では ガトリングヤクザが ゾンビを追い払ったらしい！", SEList.CheerMes8, 700));
        cheerData.Add(new CheerData("わたしこそ 一騎当千の 兵よ！", SEList.CheerMes9, 1000));
        cheerData.Add(new CheerData("ありえないんですが。", SEList.CheerMes9, 1000000));
	}
	
	// Update is called once per frame
	void Update () {
		// The timer stops once the death sequence marks the player dead.
		if (isDead == false) {
			trial_Timer += Time.deltaTime;	
		}

		// 体験版 終了時間 
		if(trial_Timer > 180.0f ){
			soundManager.PlayBGM(BGMList.Stop);
			DOVirtual.DelayedCall(0.5f, ()=>{
				playerMode = PlayerMode.None;
				fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), 0.75f).OnComplete(()=>{
					SceneManager.LoadScene("Scenes/TrialEnd");
				});
			});
		}

		if (playerMode == PlayerMode.Pausing) {
			if (Input.GetButtonDown("Cancel")) {
				ResumeGame();
			}
		} else if (playerMode == PlayerMode.Playing) {
            // Both timers tick together and clamp at zero; the score board is redrawn every frame
            // while either is positive, so its seconds count down.
            if (powerTime > 0.0f || speedTime > 0.0f) {
                powerTime -= Time.deltaTime;
                speedTime -= Time.deltaTime;
                if(powerTime < 0.0f){
                    powerTime = 0.0f;
                }
                if(speedTime < 0.0f){
                    speedTime = 0.0f;
                }
                UpdateUI();
            }
            if (Input.GetButtonDown("Cancel")) {
				PauseGame();
			} else {
				int playerState = animator.GetInteger("mode");
			
				// Mode 4 is death: no weapon or attack handling follows.
				if (playerState == 4) {
					return;
				}

		        // The weapon hitbox is active only during the attack mode.
		        if (playerState == 2) {
		            if (!weaponObject.activeSelf) {
		                weaponObject.SetActive(true);
		            }	
		        } else {
		            if (weaponObject.activeSelf) {
		                weaponObject.SetActive(false);
		            }	
		        }

		       	// Attacks start only from idle or moving, and the mode is set back to 0 after 1.23
		       	// seconds.
		       	if (playerState < 2 && Input.GetButtonDown("Fire1")) {
		       		animator.SetInteger("mode", 2);
		       		DOVirtual.DelayedCall(1.23f, ()=>{
		       			animator.SetInteger("mode", 0);
		       		});
		       	}
			}
		} else if (playerMode == PlayerMode.GameOver) {
            // GetButton, not GetButtonDown, so holding the button also leaves the screen; the mode
            // leaves GameOver at once, so the fade is queued only once.
            if (Input.GetButton("Fire1") || Input.GetButton("Cancel")) {
            	soundManager.PlayBGM(BGMList.Stop);
				playerMode = PlayerMode.None;
                DOVirtual.DelayedCall(0.5f, ()=>{
					fadeRect.GetComponent<Image>().DOColor(new Color(0.0f, 0.0f, 0.0f, 1.0f), 0.75f).OnComplete(()=>{
						SceneManager.LoadScene("Scenes/Title");
					});
				});
            }
        }
	}
	
	public void FixedUpdate() {
		if (playerMode == PlayerMode.Pausing) {
			return;
		}

		// Steering is locked out during attack, damage and death; raw axes give full force on both
		// axes on a diagonal, e.g. 300 and 300 with the speed buff.
		if (playerMode == PlayerMode.Playing && animator.GetInteger("mode") < 2) {
			float translation_h = Input.GetAxisRaw("Horizontal");
			float translation_v = Input.GetAxisRaw("Vertical");

			
			if (translation_h != 0 || translation_v != 0) {
				float expectedSpeed = speed * (speedTime > 0.0f ? 1.5f : 1.0f);
				Vector3 velocity = new Vector3(translation_h * expectedSpeed, 0.0f, translation_v * expectedSpeed);

				// Facing is set directly from the input direction, independent of the current
				// velocity.
				rb.rotation = Quaternion.LookRotation(new Vector3(translation_h, 0, translation_v).normalized);
				
				rb.AddForce(velocity);

				animator.SetInteger("mode", 1);
			} else {
				animator.SetInteger("mode", 0);
			}
		}

		// The camera aims at a point at height 5 and 5 units back on z from the player, and closes
		// a deltaTime × 4 share of the gap each step; at a 0.02 s step that is 8 percent, which
		// gives a smooth lag. It keeps following in every mode except Pausing.
		Vector3 cameraPos = playerObject.transform.position;
		cameraPos.y = CAMERA_Y;
		cameraPos.z += CAMERA_Z;

		Vector3 temp = cameraObject.transform.position;

		Vector3 diff = cameraPos - temp;

		cameraObject.transform.position = temp + diff * Time.deltaTime * 4.0f;
 	}

	public void PutDamage(int damage) {
		// Hits are ignored while attacking, already hurt, dead or invincible.
		if (animator.GetInteger("mode") >= 2 || isInvincible) {
			return;
		}

		soundManager.PlaySE(SEList.Damage);
		hitpoint -= damage;

		UpdateUI();

		if (hitpoint <= 0) {
			GameOver();
			return;
		} else {
			// The hurt animation lasts 1.15 s, and invincibility runs 0.35 s longer.
			animator.SetInteger("mode", 3);
	       	isInvincible = true;
       		DOVirtual.DelayedCall(1.15f, ()=>{
       			animator.SetInteger("mode", 0);
       		});
       		DOVirtual.DelayedCall(1.5f, ()=>{
				isInvincible = false;
			});
		}
	}

	/// <summary>
	/// Sequenced by delays: the death animation starts now, isDead is set after 0.5 s, and after 1
	/// s the music stops and the camera zooms in. When the zoom ends, one of three voices plays,
	/// the game-over text slides in from the left and the game-over music starts. Only then does
	/// playerMode become GameOver, so that input can leave the screen.
	/// </summary>
	public void GameOver() {
        animator.SetInteger("mode", 4);
        DOVirtual.DelayedCall(0.5f, ()=>{
			// Enemies read this to flee, and it stops the trial timer.
			isDead = true;
		});
		DOVirtual.DelayedCall(1.0f, ()=>{
			soundManager.PlayBGM(BGMList.Stop);
			cameraObject.GetComponent<Camera>().DOFieldOfView(25.0f, 1.0f).SetEase(Ease.OutCubic).OnComplete(()=>{
				int rand = UnityEngine.Random.Range(0, 3);
				switch (rand) {
					case 0:
						soundManager.PlaySE(SEList.Dead);
					break;
					case 1:
						soundManager.PlaySE(SEList.Okosanaide);
					break;
					case 2:
						soundManager.PlaySE(SEList.Batarian);
					break;
				}
				
				gameOverText.SetActive(true);
                RectTransform rt = gameOverText.GetComponent<RectTransform>();
                DOTween.Sequence()
                    .OnStart(()=>{
                        rt.anchoredPosition = new Vector2(-800, 0);
                        rt.DOAnchorPosX(0.0f, 0.5f).SetEase(Ease.OutQuint);
                    });
				soundManager.PlayBGM(BGMList.GameOver);
				playerMode = PlayerMode.GameOver;
			});
		});
	}

	public void PauseGame() {
        playerMode = PlayerMode.Pausing;
        soundManager.Pause();
        // A zero timeScale stops physics and frame-based timing; TogglePauseAll flips every tween,
        // so PauseGame and ResumeGame must strictly alternate or the tweens end up in the opposite
        // state.
        Time.timeScale = 0;
        DOTween.TogglePauseAll ();
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void ResumeGame() {
        playerMode = PlayerMode.Playing;
        soundManager.Resume();
        Time.timeScale = 1;
        DOTween.TogglePauseAll ();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Format slots differ from argument order: slot 0 is life, 1 is kills, 2 is power and 3 is
    /// speed, with buff seconds truncated to whole numbers.
    /// </summary>
    public void UpdateUI() {
		scoreBoard.text = string.Format("LIFE:{0,1} Power:{2,3} Speed:{3,3} Kills:{1,4}", hitpoint, score, (int)powerTime, (int)speedTime);
		
		// Level rises by at most one per call, once per 15 kills, capped at 18; at 30 kills with
		// level 1, 30/15 = 2 exceeds 1, so level becomes 2.
		if (score / 15 > level && level < 18) {
			level++;
		}
	}

	/// <summary>
	/// Precondition: cheerIndex must still be inside the table; it is read three times before it
	/// advances.
	/// </summary>
	public void Cheer() {
		cheerEffect.GetComponentInChildren<Text>().text = string.Format("{0}人斬り！", score);
		cheerMessage.GetComponentInChildren<Text>().text = cheerData[cheerIndex].text;
        SEList cheerVoice = cheerData[cheerIndex].se;
        nextScore = cheerData[cheerIndex].nextScore;
		cheerIndex++;

		soundManager.PlaySE(SEList.Cheer);

		RectTransform rt = cheerEffect.GetComponent<RectTransform>();
        DOTween.Sequence()
            .OnStart(()=>{
                // The banner slides in from the right in 0.2 s and out again after 2 s; the
                // message rises from below after 0.4 s, its voice plays on arrival, and it drops
                // away at 2.4 s.
                rt.anchoredPosition = new Vector2(1024, 0);
                rt.DOAnchorPosX(0.0f, 0.2f).SetEase(Ease.OutQuint);
                rt.DOAnchorPosX(1024, 0.2f).SetEase(Ease.InQuint).SetDelay(2.0f);
            });

        RectTransform rt2 = cheerMessage.GetComponent<RectTransform>();
        DOTween.Sequence()
            .OnStart(()=>{
                rt2.anchoredPosition = new Vector2(0, -600);
                rt2.DOAnchorPosY(-200.0f, 0.2f).SetEase(Ease.OutQuint).SetDelay(0.4f).OnComplete(()=>{
                	soundManager.PlaySE(cheerVoice);
            	});
                rt2.DOAnchorPosY(-600, 0.2f).SetEase(Ease.InQuint).SetDelay(2.4f);
            });
	}

    /// <summary>
    /// Same animation as Cheer, but with the taleEffect banner and one of three random lines; it
    /// leaves nextScore and cheerIndex untouched.
    /// </summary>
    public void BossCheer(){
        soundManager.PlaySE(SEList.Cheer);

        SEList cheerVoice;
        string cheerText;
        int rand = UnityEngine.Random.Range(0, 3);
        switch (rand) {
            case 0:
                cheerVoice = SEList.Kakashi;
                cheerText = "ただのカカシですなぁ";
                break;
            case 1:
                cheerVoice = SEList.Karami;
                cheerText = "辛味チキンを食べながら 事態の収束を待つ！";
                break;
            case 2:
            // Case 2 shares the default branch, so cheerVoice and cheerText are always assigned
            // for the compiler.
            default:
                cheerVoice = SEList.Noumiso;
                cheerText = "脳みそは あげない！";
                break;
        }
        cheerMessage.GetComponentInChildren<Text>().text = cheerText;

        RectTransform rt = taleEffect.GetComponent<RectTransform>();
        DOTween.Sequence()
            .OnStart(()=>{
                rt.anchoredPosition = new Vector2(1024, 0);
                rt.DOAnchorPosX(0.0f, 0.2f).SetEase(Ease.OutQuint);
                rt.DOAnchorPosX(1024, 0.2f).SetEase(Ease.InQuint).SetDelay(2.0f);
            });

        RectTransform rt2 = cheerMessage.GetComponent<RectTransform>();
        DOTween.Sequence()
            .OnStart(()=>{
                rt2.anchoredPosition = new Vector2(0, -600);
                rt2.DOAnchorPosY(-200.0f, 0.2f).SetEase(Ease.OutQuint).SetDelay(0.4f).OnComplete(()=>{
                    soundManager.PlaySE(cheerVoice);
                });
                rt2.DOAnchorPosY(-600, 0.2f).SetEase(Ease.InQuint).SetDelay(2.4f);
            });
    }
}
