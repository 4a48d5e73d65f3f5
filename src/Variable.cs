using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A value kept in an asset and shared by every object that holds the asset. Setting a different
/// value raises OnChange with the new value; setting the same value raises nothing.
/// </summary>
public abstract class Variable<T> : ScriptableObject
{
    [SerializeField]
    private T value;

    public UnityEvent<T> OnChange = new UnityEvent<T>();

    public T Value
    {
        get { return value; }
        set
        {
            if (EqualityComparer<T>.Default.Equals(this.value, value))
                return;
            this.value = value;
            OnChange.Invoke(value);
        }
    }
}
