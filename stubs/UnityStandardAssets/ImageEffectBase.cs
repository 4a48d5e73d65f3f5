// Stands in for Standard Assets' ImageEffectBase: a camera effect with a shader and the material made from it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        Material m_Material;

        // An effect without a shader turns itself off.
        protected virtual void Start()
        {
            if (!shader) enabled = false;
        }

        protected Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material(shader);
                return m_Material;
            }
        }
    }
}
