/*
 * Swaps the character's face texture and shows or hides the object tagged Weapon on request.
 */
using UnityEngine;

public class Siono : MonoBehaviour {

	public enum FaceType : int {
		Normal,
		Smile,
		Damage,
		Surprise,
		Max = 10,
	}

	public enum WeaponType : int {
		BatOn,
		BatOff,
	}

	public Texture[] faceTex;

	SkinnedMeshRenderer skinnedMeshRenderer;
	GameObject batObject;
    
	// Use this for initialization
	void Start () {
		skinnedMeshRenderer =  GetComponentInChildren<SkinnedMeshRenderer>();
		batObject = GameObject.FindWithTag("Weapon");
	}

	public void OnCallChangeFace(FaceType face) {
		// Writes to sharedMaterial, so every renderer using that material changes; the enum value
		// is the faceTex index.
		skinnedMeshRenderer.sharedMaterial.SetTexture("_MainTex", faceTex[(int)face]);
	}

	public void OnCallChangeBat(WeaponType wp) {
		switch (wp) {
			case WeaponType.BatOn:
				batObject.SetActive(true);
			break;
			default:
				batObject.SetActive(false);
			break;
		}
	}
}
