/*
 * Animates a loading image by cycling through sprites every 0.15 seconds, restarting from the
 * first sprite each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MinoLix.Core;
using MinoLix.UIMgr;

public class WaiteFor : MonoBehaviour {
    [SerializeField]
	private Sprite[] m_Loading2;
    [SerializeField]
    private Image m_Loading2Img;

	void OnEnable(){
		StartCoroutine(Loading2());
	}

	IEnumerator Loading2(){
		// An empty sprite array ends the coroutine at once. Eight sprites would give a 1.2 second
		// cycle.
		if (m_Loading2.Length == 0) yield break;
		while(true ){
			for (int i = 0; i < m_Loading2.Length; i++) {
				m_Loading2Img.overrideSprite = m_Loading2[i];
				yield return new WaitForSeconds(0.15f);
			}
		}
	}

}
