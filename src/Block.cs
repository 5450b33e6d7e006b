/*
 * Holds the references that make up one platform: its objects, materials, particle systems with
 * cached modules, diamonds, spring animation and flag objects. SetTexture puts a main and a
 * secondary texture onto the platform's materials.
 */
using UnityEngine;

public class Block
{
    public GameObject obj;
    public GameObject sq;
    public Material[] ma;

    public PlatformJoker pj;
    public ParticleSystem ps;
    public ParticleSystem.MainModule psMain;

    public ParticleSystem brust;
    public ParticleSystem.MainModule brustMain;
    public ParticleSystem.EmissionModule brustEmi;
    
    public GameObject combo;
    public GameObject cone;
    public Material comboMa;
    public ParticleSystem comboPar;

    public Material subMa;

    public Diamond diamond;
    public Diamond[] diamondExtra;

    public Animation springAnimator;

    public GameObject switchingFlag;
    public GameObject hyperJumpFlag;
    public GameObject boostFlag;
    public GameObject hitFlag;

    public GameObject clylinderSub;
    

    public void SetTexture(Texture2D main, Texture2D sub)
	{
		// ma needs at least three entries, because only the third material gets the main texture;
		// the secondary texture goes to subMa, which is held apart from the ma array.
		ma[2].SetTexture("_MainTex", main);
		
		subMa.SetTexture("_MainTex", sub);
	}
}
