/// <summary>
/// Serializable VariableReference subclass that pairs RecInfo values with RecInfoVariable assets.
/// </summary>
[System.Serializable]
public class RecInfoReference : VariableReference<RecInfo, RecInfoVariable>{}
