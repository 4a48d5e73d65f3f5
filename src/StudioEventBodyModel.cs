using UnityEngine;
using UnityEngine.Events;

//Sample instantiation of an StudioEventArgs1
[CreateAssetMenu(fileName = "StudioEventBodyModel.Asset", menuName = "Studio/Events/Body model", order = 0)]
public class StudioEventBodyModel : StudioEventBaseArgs1<Jalvorix.Smartsuit.BodyModel> { }
