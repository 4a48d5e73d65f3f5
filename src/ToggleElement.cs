/*
 * Shows or hides this object with a keyboard shortcut. Awake picks the start state from startOn,
 * the extras mode and the command-line arguments, and it is on only when SolutionSettingsManager
 * grants bindSetting. Start applies that state. In UpdateAnyway, the hotkey with its required
 * modifiers flips the state, or forces the object hidden when bindSetting is not granted.
 */
using System;
using System.Linq;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using UnityEngine;

public class ToggleElement : StudioBehavior
{
    public bool debug;
    Vector3 _startpos;
    
    public bool useControl = true;
    public bool useShift = false;
    public bool useAlt = false;
    public KeyCode toggleKey;
    public bool EditorOnly = true;
    public string commandArgToEnable = string.Empty;
    public uint Group = 0;
    public bool extraModeExclusive = false;

    bool _togglestate;

    public bool startOn;
    public SolutionSettingsManager.Setting bindSetting = SolutionSettingsManager.Setting.no_setting;
    private ToggleElement _myMaster;
    public int bindSettingDefaultState = 0;

    private void Show(bool show)
    {
        gameObject.SetActive(show);
        if(debug) Debug.LogError($"Showing: {show}: {this.transform.localPosition}");
    }

    protected override void UpdateAnyway()
    {
        // While KeyState.KeyEdit is set, the shortcut is blocked. Modifiers that are not required
        // are ignored rather than forbidden, so Ctrl+Shift+key still matches a Ctrl-only binding.
        if ( Input.GetKeyDown(toggleKey) && !KeyState.KeyEdit && Control() && Shift() && Alt())
        {
            if (SolutionSettingsManager.HasSpecialSetting(bindSetting))
            {
                Toggle();
            }
            else
            {
                // Without the bound setting, the key can only hide the object, never show it.
                _togglestate = false;
                Show(_togglestate);
            }
        }
    }

    public void Toggle()
    {
        // In a build, an EditorOnly element ignores Toggle, so it keeps the state Awake gave it.
        if (EditorOnly && !Application.isEditor) return;
        
        _togglestate = !_togglestate;
        
        Show(_togglestate);
    }

    bool Control()
    {
        if (useControl)
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        return true;
    }

    bool Shift()
    {
        if (useShift)
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        return true;
    }

    bool Alt()
    {
        if (useAlt)
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        return true;
    }

    public bool getToggleState()
    {
        return _togglestate;
    }

    void Awake()
    {
        _startpos = this.transform.localPosition;
        if (debug) Debug.LogError($"StartPosition {this.transform.localPosition}");

        if (extraModeExclusive && UI_Loader.I.includeExtras)
        {
            startOn = true;
            EditorOnly = false;
        }
        
        if (commandArgToEnable != string.Empty)
        {
            foreach(string arg in Environment.GetCommandLineArgs())
            {
                // This is a substring match: with commandArgToEnable set to "ui", an argument
                // "-debugui" also enables the element.
                if (arg.Contains(commandArgToEnable))
                {
                    startOn = true;
                    EditorOnly = false;
                }
            }
        }
        // Read after the extras and command-line checks, which may turn startOn on.
        _togglestate = startOn && SolutionSettingsManager.HasSpecialSetting(bindSetting);
    }

    void Start()
    {
        base.Start();
        // Applying the state here, after Awake, also hides every element whose start state is off.
        Show(_togglestate);
    }
}
