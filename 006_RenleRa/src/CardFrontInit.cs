/*
 * Cross-fades a card's front and back textures, using material 0 for the front and material 1 for
 * the back. A SetCard call switches that material to the cross shader and puts the new texture on
 * _LayerTex. The matching fade call then raises _LayerFade, and at exactly 1 the layer texture
 * becomes _MainTex, the fade resets to 0 and the default shader is restored.
 */
using UnityEngine;


public class CardFrontInit : MonoBehaviour
{
	public Renderer cardRenderer;


	public void SetCardFront(Texture2D cardFrontSkin, Shader crossCardShader){
		cardRenderer.materials[0].shader = crossCardShader;
		cardRenderer.materials[0].SetTexture("_LayerTex", cardFrontSkin);
	}
	
	public void SetCardBack(Texture2D cardBackSkin, Shader crossCardShader){
		cardRenderer.materials[1].shader = crossCardShader;
		cardRenderer.materials[1].SetTexture("_LayerTex", cardBackSkin);
	}


	public void SetCardFrontFade(float fadeVal, Shader defaultCardShader){
		cardRenderer.materials[0].SetFloat("_LayerFade", fadeVal);
	
		//reset and destroy crossFade material script if done
		if(fadeVal == 1){
			cardRenderer.materials[0].SetTexture("_MainTex", cardRenderer.materials[0].GetTexture("_LayerTex"));
			cardRenderer.materials[0].SetFloat("_LayerFade", 0);
			cardRenderer.materials[0].shader = defaultCardShader;
		}
	}

	public void SetCardBackFade(float fadeVal, Shader defaultCardShader){
		cardRenderer.materials[1].SetFloat("_LayerFade", fadeVal);
		
		//reset and destroy crossFade material script if done
		if(fadeVal == 1){
			cardRenderer.materials[1].SetTexture("_MainTex", cardRenderer.materials[1].GetTexture("_LayerTex"));
			cardRenderer.materials[1].SetFloat("_LayerFade", 0);
			cardRenderer.materials[1].shader = defaultCardShader;
		}
	}
}
