/*
 * Plays the attached particle system when Init is called and, after one main duration has passed,
 * calls Recycle on itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostGemEffect : MonoBehaviour {
	ParticleSystem particle;

	public void Init() {
		particle = this.gameObject.GetComponent<ParticleSystem>();
		particle.Play();


		StartCoroutine(Destroy(particle.main.duration));
	}

	IEnumerator Destroy(float delay) {
		yield return new WaitForSeconds(delay);
		this.Recycle();
	}
}
