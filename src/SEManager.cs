/*
 * Plays sound effects over a pool of 16 AudioSources created in Awake, cycling through them so
 * that up to 16 clips overlap before the oldest slot is reused.
 */
using UnityEngine;

public class SEManager : MonoBehaviour {
	
	public const int CHNUM = 16;
	
	private AudioSource[] asrces;
	
	public AudioClip[] seClip;
	
	private int num;
	
	public float volume = 1.0f;

    void Awake() {
        asrces = new AudioSource[CHNUM];

        for (int i = 0; i < CHNUM; i++) {
            asrces[i] = gameObject.AddComponent<AudioSource>();
        }

        num = 0;
    }

    public void Play(int seNum) {
        //やってきたソースを一つずらす
        num++;
        //もし配列の外にあふれたら、配列の0番目に戻る
        if (num >= asrces.Length) {
            num = 0;
        }
        //再生
        asrces[num].volume = this.volume;
        asrces[num].PlayOneShot(seClip[seNum]);
    }

    public void SetVolumeAll(float v) {
        foreach (AudioSource s in asrces) {
            s.volume = v;
        }
        this.volume = v;
    }

    public void StopAll() {
        foreach (AudioSource s in asrces) {
            s.Stop();
        }
    }
}
