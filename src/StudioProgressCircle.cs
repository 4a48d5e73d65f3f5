using UnityEngine;
using UnityEngine.UI;

 //  ===STUDIO PROGRESS circle===
 //  Sets progress circle shader parameters 

 public partial class StudioProgressCircle : MonoBehaviour
 {
     public Image circle;
    public Color NoFill = Jalvorix.Colors.StudioGrey, Fill = Jalvorix.Colors.Orange, FillComplete = Jalvorix.Colors.Green;
     public Image completesymbol;        // "Completed!" image
     [Range(0, 1)]
     public float progress;             // percentage of progress. the shader is waiting for a normalized 0-1 progress value
     public bool automatic;
     private float time;
     private float symbolfill;  // Percentage of the "completed!" image to show
     public float symbolfillspeed = 1f;      // Fill change per second of the "completed!" image when showing or hiding.
     public float cpuspeed = 0.2f;      // Progress added per second in automatic mode.
     #region Logic
     void OnEnable()
     {
         progress = 0f;
     }

     void Automate() //Update function for automated visual enhancement
     {
         // Clamp01 holds progress at 1, so automatic mode stops at complete instead of
         // overshooting.
         progress = Mathf.Clamp01(progress += Time.deltaTime * cpuspeed);
     }

     void Update()
     {
         if (automatic) Automate();

         // Maps 0..1 progress onto -0.25..0.25 for the shader; 0.5 gives 0.
         circle.material.SetFloat("_Direction", progress / 2.0f - 0.25f);
         circle.material.SetFloat("_Fill", progress);

         //- Animation for the completed! symbol
         symbolfill = Mathf.Clamp01(symbolfill + Time.deltaTime * symbolfillspeed * (progress >= 1 ? 1 : -1));
         completesymbol.fillAmount = symbolfill;

         // Once complete only _Color2 changes, and _Color keeps its last value.
         if (progress < 1f)
         {
             circle.material.SetColor("_Color", NoFill);
             circle.material.SetColor("_Color2", Fill);
         }
         else //progress is complete
         {
             circle.material.SetColor("_Color2", FillComplete);
         }
     }
 #endregion
 }
