/*
 * Drives one enemy: each frame it either chases the player at a fixed speed or plays out a short
 * knockback, and it removes itself when stuck too long or out of hit points. Collisions connect it
 * to the Player component. Touching the player hurts the player and knocks the enemy back, and
 * touching another enemy that was just hit passes damage along in a chain. PutDamage is the shared
 * entry point for hits; it owns the hit points, the brief invincibility window, scoring on death
 * and the sink-and-destroy tween.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyBase : MonoBehaviour {

    public enum EnemyMode : int {
		Normal,
		Knockback,
	}

	private Player player;

	/// <summary>
	/// Normal means the enemy steers itself; Knockback hands velocity to the timed push in Update
	/// and makes OnCollisionStay ignore contacts.
	/// </summary>
	public EnemyMode enemyMode;
	private float knockbackTime;
	private float knockbackLength;
	private Vector3 knockbackDir;
	private Rigidbody rb;
	SoundManager soundManager;
	public bool isInvincible;
	public bool isDead;
	Animator animator;
	/// <summary>
	/// Two points: a powered hit (2 damage) kills at once, otherwise it takes two hits.
	/// </summary>
	private int hitpoint = 2;
	private Vector3 beforePos = Vector3.zero;
	private float lockTime = 0f;

	// Use this for initialization
	void Start () {
		lockTime = 0f;
		isInvincible = false;

		enemyMode = EnemyMode.Normal;
		// The Player component sits on the parent of the object tagged Player, and that tagged
		// object is the one it moves.
		player = GameObject.FindWithTag("Player").transform.parent.gameObject.GetComponent<Player>();
		rb = GetComponent<Rigidbody>();
		soundManager = GameObject.Find("SoundManagerInstance").GetComponent<SoundManager>();
		animator = GetComponent<Animator>();
		isDead = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (isDead) {
			rb.velocity = Vector3.zero;
			return;
		}

		if (enemyMode == EnemyMode.Knockback){
			
			knockbackTime += Time.deltaTime;
            if (knockbackTime > 0.125f)
            {
                enemyMode = EnemyMode.Normal;
                if (animator.GetInteger("mode") != 0){
                    animator.SetInteger("mode", 0);
                }
			}else{
                // Velocity rises with the cube of elapsed time over 0.125 seconds; at 0.0625 s
                // with length 16, p is 0.5, power is 0.125 and speed is 2.
                float p = knockbackTime / 0.125f;
                float power = (p*p*p);
                rb.velocity = knockbackDir * knockbackLength * power;
            }
		}else{
			// Chases at 3 units per second; once the player is dead it runs the other way and
			// halts at 15 units away.
			Vector3 expectedSpeed = (player.playerObject.transform.position - transform.position).normalized * 3.0f;
			if(player.isDead == true){
				expectedSpeed = - expectedSpeed;
				if(Vector3.Distance(player.playerObject.transform.position, this.transform.position) >= 15.0f){
					expectedSpeed = Vector3.zero;
				}
			}

			rb.velocity = expectedSpeed;
			// Skips turning on a zero or purely vertical vector, which LookRotation cannot face.
			if(expectedSpeed.x != 0.0f || expectedSpeed.z != 0.0f){
				transform.rotation = Quaternion.LookRotation(expectedSpeed, Vector3.up);
			}
		}

		// Moving under 0.01 units per frame counts as stuck; five seconds of that in a row removes
		// the enemy without scoring.
		if(Vector3.Distance(transform.position, beforePos) < 0.01f){
			lockTime += Time.deltaTime;

			if(lockTime > 5.0f){
				isDead = true;
				GetComponent<Collider>().enabled = false;
				this.transform.DOMoveY(-1.0f, 1.0f).SetEase(Ease.InBack).OnComplete(()=>{
					Destroy(this.gameObject);
				});
			}
		}else{
			lockTime = 0f;
		}
		beforePos = transform.position;
	}

	public void Knockback (Vector3 vec, float length) {
    	enemyMode = EnemyMode.Knockback;
    	knockbackDir = vec;
    	knockbackTime = 0;
    	knockbackLength = length;
    }

    public void OnCollisionStay(Collision col) {
    	if (isDead) {
    		return;
    	}

    	if (enemyMode == EnemyMode.Knockback) {
    		return;
    	}

    	if (col.gameObject.tag == "Enemy") {
    		if (col.gameObject.name.Substring(0, 4) != "Tale") {
	    		EnemyBase enemy = col.gameObject.GetComponent<EnemyBase>();
	    		
	    		// An enemy still invincible from a recent hit passes damage on: 2 while the
	    		// player's power timer runs, else 1.
	    		if (enemy.isInvincible) {
	    			if (PutDamage(player.powerTime > 0.0f ? 2 : 1)){
		    			GameObject effect = GameObject.Instantiate(player.hitParticle, col.contacts[0].point, Quaternion.identity, col.gameObject.transform);
						Destroy(effect, 1.0f);	
	    			}
	    		}
	    		return;
    		}
    	}

    	if (col.gameObject.tag == "Player"){
    		if (player.isInvincible == false){
    			player.PutDamage(1);
	    		GameObject effect = GameObject.Instantiate(player.hitParticle, col.contacts[0].point, Quaternion.identity, player.playerObject.transform);
				Destroy(effect, 1.0f);
    		}

    		// Pushes the enemy away from the player with a small upward tilt so the two separate
    		// after contact.
    		Vector3 vec = (transform.position - player.playerObject.transform.position).normalized;
    		vec.y = 0.1f;
    		Knockback(vec, 16.0f);
    	}
    }

    public void OnCollisionExit(Collision col) {
    	// Leaving a static object other than the one named Plane resets the stuck timer.
    	if(col.gameObject.isStatic == true && col.gameObject.name != "Plane"){
    		lockTime = 0.0f;
    	}
    }

    /// <summary>
    /// Returns true when damage landed, which callers use to spawn the hit effect; returns false
    /// while dead or during the 0.5 second invincibility after the previous hit.
    /// </summary>
    public bool PutDamage(int damage) {
    	if (isDead) {
    		return false;
    	}

    	if (isInvincible == true) {
    		return false;
    	}

		soundManager.PlaySE(SEList.Hit);
		hitpoint -= damage;
		isInvincible = true;
		DOVirtual.DelayedCall(0.5f, ()=>{
			isInvincible = false;
		});

        if (hitpoint <= 0) {
        	// Cheer replaces nextScore, so each threshold fires once.
        	player.score++;
        	if (player.score >= player.nextScore){
        		player.Cheer();
        	}
        	player.UpdateUI();
            isDead = true;
            // Kinematic and without a collider, the body plays its animation for 2.5 seconds, then
            // sinks to y -1 and is destroyed.
            rb.isKinematic = true;
            GetComponent<Collider>().enabled = false;
            animator.SetInteger("mode", 2);
            DOVirtual.DelayedCall(2.5f, ()=>{
            	transform.DOMoveY(-1.0f, 1.0f).SetEase(Ease.InBack).OnComplete(()=>{
		    		Destroy(this.gameObject);
		    	});
            });
            return true;
        } else {
        	Vector3 vec = (transform.position - player.playerObject.transform.position).normalized;
    		vec.y = -0.1f;
    		// A surviving enemy is thrown much harder than on player contact, with a slight
    		// downward tilt.
    		Knockback(vec, 100.0f);
        	return true;
        }
    }
}
