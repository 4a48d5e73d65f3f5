using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Steps through a fixed list of options; the label shows the chosen one. Setting index from code
/// raises nothing, stepping does (onChange), so a panel can reload its fields without looping.
/// </summary>
public class SelectInput : MonoBehaviour
{
    public string[] options;
    public Text label;
    public UnityEvent onChange = new UnityEvent();

    private int _index;
    public int index
    {
        get { return _index; }
        set
        {
            _index = Mathf.Clamp(value, 0, Mathf.Max(options.Length - 1, 0));
            if (label && options.Length > 0) label.text = options[_index];
        }
    }

    public void Next() { Step(1); }

    public void Previous() { Step(-1); }

    void Step(int by)
    {
        if (options.Length == 0) return;
        index = (_index + by + options.Length) % options.Length;
        onChange.Invoke();
    }
}
