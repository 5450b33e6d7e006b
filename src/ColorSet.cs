/*
 * Serializable group of four colors and two textures, editable in Unity's inspector.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class ColorSet
{
	public Color block;
	public Color combo;
	public Color fog;
	public Color clone;
	
	public Texture2D mainTexture;
	public Texture2D subTexture;
}
