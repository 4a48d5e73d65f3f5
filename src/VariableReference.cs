/// <summary>
/// Either a constant kept in the reference itself or a shared variable asset, as useConstant says;
/// Value reads and writes whichever of the two is in use.
/// </summary>
[System.Serializable]
public class VariableReference<T, V> : VariableReferenceAbstr where V : Variable<T>
{
    public bool useConstant = true;
    public T constantValue;
    public V variable;

    public T Value
    {
        get { return useConstant ? constantValue : variable.Value; }
        set
        {
            if (useConstant)
                constantValue = value;
            else
                variable.Value = value;
        }
    }
}
