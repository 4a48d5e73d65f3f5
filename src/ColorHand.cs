/*
 * Binds a ColorPicker to one hand bone of a puppet on the same object. Start picks the bone by
 * limp and builds the link transform the picker works from. Update, skipped on network clients,
 * can copy the puppet's colour, runs the base picker, then eases Clench to drive the grip pose.
 */
using UnityEngine;

[RequireComponent(typeof(PoseBase))]
public class ColorHand : ColorPicker
{
	public MonoPuppet puppet;
	public int colorID;
	public bool usePuppetColor;
	public Puppet.Limp limp;

	public bool inverse;

	public float Clench = 0; //modest easing of the limp when picking occurs
	public Transform hand;
	Quaternion[] fingerRotations;
	public PoseBase handGripPose;
	private void Reset()
	{
		linkGrip();
		color = Color.red;
	}

	private void Awake()
	{
		linkGrip();
	}

	private void linkGrip()
	{
		if (handGripPose != null)
		{
			// Reset and Awake both call this, so the order is set when the component is added in
			// the editor and again when it loads.
			handGripPose.setOrder(1000);
		}
	}

	protected override void Start()
	{
		base.Start();
		puppet = GetComponent<MonoPuppet>();
		if (puppet != null)
		{
			hand = puppet._puppet.Bones[(int)limp];
			// Only the two hand limbs pick a colour slot; any other limb keeps the colorID from
			// the inspector.
			if (limp == Puppet.Limp.LeftHand) colorID = 0;
			if (limp == Puppet.Limp.RightHand) colorID = 1;
		} else
		{
			Debug.LogWarning("puppet missing");
			hand = transform;
		}
		if (m_link == null)
		{

			if (hand == null || hand == transform)
			{
				m_link = transform;
			} else
			{
				// The new object is a child of the hand, so it follows the bone at linkOffset in
				// the hand's local space, the same point OnDrawGizmos draws.
				GameObject tmp = new GameObject("link");
				m_link = tmp.transform;

				m_link.parent = hand;
				m_link.localPosition = linkOffset;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (Network.isClient)
		{
			return;
		}
		if (puppet != null && colorID >= 0 && puppet._puppet.Colors.Length > colorID)
		{
			//its a safe bet the additional framerate cost of writing to every frame is worth it
			if (usePuppetColor)
			{
				setColor(puppet._puppet.Colors[colorID]);
			}
		} else if (usePuppetColor)
		{
			Debug.Log("Bad color id or puppet");
			return;
		}


		base.Update();
		// Clench moves by 10 per second, so a full close or open takes 0.1 s; at 60 fps each frame
		// moves it about 0.167 before clamping to 0..1.
		Clench = Mathf.Clamp01(Clench + (10 * Time.deltaTime) * (attach && pallete != null && pallete.blend > 0.9f ? 1 : -1));
		if (handGripPose != null && Clench > 0)
		{
			handGripPose.blendPose = Clench;
		}
		Color visual = color;
		visual.a = 1;
		Debug.DrawRay(m_link.position, Quaternion.AngleAxis((float)Hue, Vector3.forward) * Vector3.up * color.a, Color.white);
	}

	void OnDrawGizmos()
	{
		if (hand)
		{
			Vector3 linkLocator = hand.position + hand.rotation * linkOffset;
			Gizmos.DrawWireSphere(linkLocator, 0.1f);
			Gizmos.DrawLine(linkLocator, hand.position);
		}
	}


}
