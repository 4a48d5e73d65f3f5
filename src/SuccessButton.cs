/*
 * Shows the progress of a button-triggered process by crossfading canvas groups for idle, waiting,
 * done and unavailable. StartProcess disables the button and sets a timeout deadline, and
 * FinishedProcess sets a reset deadline. Once a deadline passes while the button is available,
 * Update returns to idle. Fades run in sequence, with each panel waiting for the earlier ones to
 * vanish.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuccessButton : MonoBehaviour {
    public enum State
    {
        idle = 0,
        wait = 1,
        done = 2
    }

    public State _state = State.idle;

	public CanvasGroup idle;
	public CanvasGroup wait;
	public CanvasGroup done;
	public CanvasGroup unavailable;

	public bool _isAvaliable = true;

	private float idlealpha;
	private float waitalpha;
	private float donealpha;
	private float unavailablealpha;

	public Button button;


	public float timeout = 10f;
	public float resettime = 5f;
	public float crossfadespeed = 1f;

	/// <summary>
	/// The deadline is in unscaled time, while the fades use Time.deltaTime and so follow the time
	/// scale.
	/// </summary>
	private float endtime;

    public void StartProcess()
    {
		button.interactable = false;
        _state = State.wait;
		endtime = Time.unscaledTime + timeout;
    }

    public void FinishedProcess()
    {
		button.interactable = _isAvaliable;
        _state = State.done;
		endtime = Time.unscaledTime + resettime;
    }

    public void ResetProcess()
    {
		button.interactable = _isAvaliable;
        _state = State.idle;
    }
    
    public void CancelProcess()
    {
        ResetProcess();
    }

	public void SetAvaliable(bool set)
	{
		_isAvaliable = set;
		button.interactable = set;
	}
    
    void OnEnable()
    {
        ResetProcess();
		idlealpha = 1f;
		waitalpha = 0f;
		donealpha = 0f;
		unavailablealpha = 0f;
		if(idle) idle.alpha = 1f;
		if(wait) wait.alpha = 0f;
		if(done) done.alpha = 0f;
		if(unavailable) unavailable.alpha = 0f;
    }

	void Update()
	{
		if(endtime < Time.unscaledTime)
		{
			if(_state!=State.idle)
			{
				// While unavailable, a passed deadline does not reset the state, so the state
				// stays until the button becomes available again.
				if(_isAvaliable) ResetProcess();
			}
		}

		if(idle)
		{
			// Idle fades out until its state is idle and the wait and done panels are fully gone;
			// with a crossfadespeed of 1, each fade takes one second.
			idlealpha = Mathf.Clamp01(idle.alpha +  Time.deltaTime * crossfadespeed*(_state!=State.idle || waitalpha!=0 || donealpha !=0 ? -1f: 1f));
			idle.alpha = idlealpha;
			idle.gameObject.SetActive(idlealpha>0f);
		}
		if(wait)
		{
			waitalpha = Mathf.Clamp01(wait.alpha + Time.deltaTime * crossfadespeed*(_state==State.wait && idlealpha==0f ? 1f: -1f));
			wait.alpha = waitalpha;
			wait.gameObject.SetActive(waitalpha>0f);
		}
		if(done)
		{
			donealpha = Mathf.Clamp01(done.alpha + Time.deltaTime * crossfadespeed*(_state==State.done && waitalpha==0 && idlealpha==0 ? 1f: -1f));
			done.alpha = donealpha;
			done.gameObject.SetActive(donealpha>0f);
		}
		if(unavailable)
		{
			unavailablealpha = Mathf.Clamp01(unavailable.alpha + Time.deltaTime * crossfadespeed*(_state!=State.idle || _isAvaliable ? -1f : 1f));
			unavailable.alpha = unavailablealpha;
			unavailable.gameObject.SetActive(unavailablealpha>0f);
		}
	}
}
