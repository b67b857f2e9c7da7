/*
 * Keeps one audio object alive across scenes: one looping AudioSource for music, plus an SEManager
 * on the same object for effects. Player and enemies look it up by object name and call PlayBGM
 * and PlaySE, whose enum values serve as clip indexes.
 */
using System.Text;
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using DG.Tweening;

public class SoundManager : MonoBehaviour {

	[DllImport("kernel32.dll")]
    private static extern System.Int32 GetPrivateProfileString(
        System.String lpApplicationName,
        System.String lpKeyName,
        System.String lpDefault,
        System.Text.StringBuilder lpReturnedstring,
        System.Int32 nSize,
        System.String lpFileName
        );

    [DllImport("kernel32.dll")]
    private static extern System.Int32 WritePrivateProfileString(
        System.String lpApplicationName,
        System.String lpKeyName,
        System.String lpstring,
        System.String lpFileName
        );

	public AudioClip[] bgmClip;
	private AudioSource bgmSource;
	private SEManager seManager;

	[System.NonSerialized]
    private float bgmVolume = 1.0f;

	/// <summary>
	/// Static, so it survives scene loads; any copy created after the first destroys its own object
	/// in Awake.
	/// </summary>
	private static bool isFirstInstance = true;
	/// <summary>
	/// -1 means no track counts as playing.
	/// </summary>
	private int bgmNo = -1;

    void Awake(){
		if (isFirstInstance == false) {
			DestroyImmediate(this.gameObject);
			return;
		}

		isFirstInstance = false;

		DontDestroyOnLoad(this.gameObject);

		seManager = GetComponent<SEManager>();//SEManagerを探す
		bgmSource = gameObject.AddComponent<AudioSource>();//BGM用ソースを作っておく
		bgmSource.loop = true;//BGMはループ
		bgmNo = -1;
	}
	
	//BGMを再生
    public void PlayBGM(BGMList bgm) {
		int bgmNum = (int) bgm;

		// Stopping fades the volume to zero over one second and leaves the clip running silently;
		// a new track kills that fade and restores bgmVolume.
		if (bgmNo != -1) {
			if (bgm == BGMList.Stop) {
				float fadeTime = 1.0f;

				bgmSource.DOFade(0.0f, fadeTime);
				bgmNo = -1;
			} else {
				DOTween.Kill(bgmSource);

				bgmSource.Stop();//次の曲をならす前に、今のを止める
				bgmSource.clip = bgmClip[bgmNum];
				bgmSource.volume = bgmVolume;//フェードした場合戻す
				bgmSource.Play();//再生
				bgmNo = bgmNum;
			}


			return;
		}

		bgmNo = bgmNum;

		if (bgm != BGMList.Stop) {
			DOTween.Kill(bgmSource);
			bgmSource.clip = bgmClip[bgmNum];
			bgmSource.volume = bgmVolume;//フェードした場合戻す
			bgmSource.Play();//再生
		}
	}

	//SEを再生
    public void PlaySE(SEList se) {
		int seNum = (int) se;

		seManager.Play(seNum);
	}

    //SEを全て停止
     public void StopSEAll() {
         seManager.StopAll();
     }
	
	//SEランダム演奏
    public void PlaySERandom() {
		// Picks any clip index from 0 up to the array length minus one.
		seManager.Play(Random.Range(0, seManager.seClip.Length));
	}

	//BGMのボリューム設定
    public float GetBGMVolume() {
        return bgmVolume;
    }

    public void SetBGMVolume(float v) {
		this.bgmVolume = v;
		bgmSource.volume = v;
	}

    public float GetSEVolume() {
		return seManager.volume;
	}

    public void SetSEVolume(float v) {
		seManager.SetVolumeAll(v);
	}

    public void Pause() {
        bgmSource.Pause();
    }

    public void Resume() {
        bgmSource.Play();
    }
}
