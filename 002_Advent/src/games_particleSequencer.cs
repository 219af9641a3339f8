/*
 * Plays a set of particle systems and shows or hides an ending canvas. When a camera and a
 * RawImage are both linked, PlayParticles first sends that camera's output into a new screen-sized
 * render texture shown by the image. OnDestroy releases the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class games_particleSequencer : MonoBehaviour
{
	public Camera renderCamera;
	public RawImage renderImage;
	public GameObject endingParticleCanvas;
	RenderTexture rt;
	public List<ParticleSystem> ParticlesToPlay;

	private void OnDestroy()
	{
		if (rt != null)
		{
			rt.Release();
		}
	}
	public void PlayParticles()
	{
		//if we have a render image, make a render texture and assign it
		if (renderCamera != null && renderImage != null)
		{
			rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
			renderImage.texture = rt;
			renderImage.enabled = true;
			renderCamera.enabled = true;
			renderCamera.targetTexture = rt;
		}
		foreach (ParticleSystem ps in ParticlesToPlay)
		{
			ps.Play();
		}
	}

	public void ShowEndingParticle()
	{
		endingParticleCanvas.SetActive(true);
	}
	public void HideEndingParticle()
	{
		endingParticleCanvas.SetActive(false);
	}
}
