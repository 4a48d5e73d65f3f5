/*
 * Swaps a renderer's shared materials between opaque and transparent variants and drives its alpha
 * through a MaterialPropertyBlock. LateUpdate polls the linked actor four times a second. When the
 * actor's ghost flag changes, it sets opacity to 0.25 or 1 and calls Refresh. Refresh picks a
 * material for each slot: the detail material for the slot at index detail, the warning material
 * for slots flagged in magneticMask, and the main material otherwise. It uses the transparent
 * variant whenever opacity is below 1.
 */
using UnityEngine;
namespace Jalvorix.Smartsuit
{
    public class SmartsuitTransparency : MonoBehaviour
    {
        public Studio.SmartsuitStudioActor actor;
        private bool ghostsetting = false;

        public bool setOpacity = true;



        public Renderer _renderer;

        public Material _main;

        public Material _detail;

        public Material _warrning;

        public Shader transparencyShader;

        public int detail;

        public float _opacity;

        /// <summary>
        /// One flag per material slot. Refresh enlarges the array when the renderer has more slots,
        /// and ClearFlags resets every flag to false.
        /// </summary>
        public bool[] magneticMask;

        public Material _maintransparent;

        public Material _detailtransparent;

        public Material _warrningtransparent;

        //rendering
        private Material[] materials;
        private MaterialPropertyBlock materialblock;

        private float nextcheck;

        private void Start()
        {
            if (this._renderer == null)
            {
                enabled = false;
                return;
            }

            magneticMask = new bool[this._renderer.sharedMaterials.Length];
        }


        private void LateUpdate()
        {
            if (Time.time > this.nextcheck)
            {
                if (this.actor != null)
                {
                    // Only a change triggers work. Because ghostsetting starts false, a ghost
                    // actor is picked up at the first check, while a non-ghost actor leaves the
                    // materials untouched.
                    if (this.actor.IsGhost != this.ghostsetting)
                    {
                        // Makes Refresh write _opacity into the property block instead of reading
                        // it back.
                        this.setOpacity = true;
                        this.ghostsetting = this.actor.IsGhost;
                        this._opacity = this.ghostsetting ? 0.25f : 1f;
                        this.Refresh();
                    }
                }
                this.nextcheck = Time.time + 0.25f;
            }
        }


        private void Maketransparent(Material material)
        {
            // Prepares a material for alpha blending: source alpha over one-minus-source-alpha, no
            // depth writes and the transparent render queue. It also assigns transparencyShader,
            // adds a name suffix and sets alpha to 0.25.
            material.SetFloat("_Mode", 2);
            material.SetOverrideTag("RenderType", "Transparent");
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.EnableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
            material.shader = this.transparencyShader;
            material.name = material.name + "_Transparent";
            Color c = material.color;
            c.a = 0.25f; //make transparent
            material.color = c;
        }

        public void ClearFlags()
        {
            for (int i = 0; i < this.magneticMask.Length; i++)
            {
                this.magneticMask[i] = false;
            }

            Refresh();
        }

        [ContextMenu("Refresh")]
        public void Refresh()
        {
            this._opacity = Mathf.Clamp01(this._opacity);

            //materials
            Color c;
            try
            {
                if (this.materialblock == null)
                {
                    this.materialblock = new MaterialPropertyBlock();
                }
                // Reads the renderer's existing block first, so setting _Color keeps its other
                // per-renderer properties. Errors in this block are swallowed, and the opacity
                // clamped above is used.
                this._renderer.GetPropertyBlock(this.materialblock);
                c = this.materialblock.GetVector("_Color");
                if (this.setOpacity)
                {
                    c.a = this._opacity;
                    materialblock.SetVector("_Color", c);
                    this._renderer.SetPropertyBlock(this.materialblock);
                }
                else
                {
                    // With setOpacity off, the block's current alpha becomes the opacity, so the
                    // material choice below follows it.
                    this._opacity = c.a;
                }

            }
            catch { }

            // Example: opacity 0.25 makes trans true, so the detail slot gets _detailtransparent,
            // flagged slots get _warrningtransparent and the rest get _maintransparent.
            bool trans = this._opacity < 1f;

            this.materials = this._renderer.sharedMaterials;
            if (this.magneticMask.Length < this.materials.Length)
            {
                this.magneticMask = new bool[this.materials.Length];
            }

            for (int i = 0; i < this.materials.Length; i++)
            {
                if (i != this.detail)
                {
                    if (this.magneticMask[i])
                        this.materials[i] = trans ? this._warrningtransparent : this._warrning;
                    else
                        this.materials[i] = trans ? this._maintransparent : this._main;
                }
                else
                {
                    this.materials[i] = trans ? this._detailtransparent : this._detail;
                }
            }
            // Queues Transparent+1 and Transparent+2 make detail and then warning surfaces draw
            // after anything in the plain Transparent queue.
            this._detailtransparent.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 1;
            this._warrningtransparent.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 2;
            this._renderer.sharedMaterials = this.materials;
            // Opacity 0 hides the renderer entirely instead of drawing invisible geometry.
            this._renderer.enabled = this._opacity > 0.0f;
        }
    }
}
