/*
 * Image effect that copies each rendered frame through the effect material, falling back to a
 * shader found by name when none is assigned.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [AddComponentMenu("Image Effects/MirrorImage")]
    public class MirrorImage : ImageEffectBase
    {
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source ,destination,material);                      
        }

        void Start()
		{
		    base.Start();
		   if(shader == null)
		        shader = Shader.Find ("Hidden/MirrorImage Effect");
		}

    }

}
