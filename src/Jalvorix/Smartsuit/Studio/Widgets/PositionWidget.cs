/*
 * A drag handle that moves a Vector3 value with the mouse. On mouse down, the name of the collider
 * hit chooses the allowed axes. Dragging projects the mouse into the world and changes only those
 * axes, raising TriggerChange on each move. On mouse up, TriggerChangeDone is raised only if the
 * value actually changed. LateUpdate keeps the transform at Value, and canZoom is off while the
 * mouse is held.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Widgets
{
	public class PositionWidget : StudioWidget<Vector3>
	{
		public LayerMask hitMask = -1;
		Vector3 previousValue, screenPoint, offset, offset3d;
		bool allowX = true, allowY = true, allowZ = true, dragging;

		private void LateUpdate()
		{
			base.LateUpdate();

			transform.position = Value;
		}

		private void OnMouseDown()
		{
			TriggerStart();
			previousValue = Value;
			screenPoint = Camera.main.WorldToScreenPoint(gameObject.transform.position);

			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// The ray reaches 100 units. On a miss the allow flags keep their last values, which
			// start as all true.
			if (UnityEngine.Physics.Raycast(ray, out hit, 100, (int)hitMask.value))
			{
				allowX = false;
				allowY = false;
				allowZ = false;

				// Single-axis handles must match their name exactly, while plane handles only need
				// the prefix, such as "XY".
				if (hit.collider.name == "Y")
				{
					allowY = true;
				}
				else if (hit.collider.name == "X")
				{
					allowX = true;
				}
				else if (hit.collider.name == "Z")
				{
					allowZ = true;
				}
				else if (hit.collider.name.StartsWith("XY"))
				{
					allowX = true;
					allowY = true;
				}
				else if (hit.collider.name.StartsWith("XZ"))
				{
					allowX = true;
					allowZ = true;
				}
				else if (hit.collider.name.StartsWith("YZ"))
				{
					allowY = true;
					allowZ = true;
				}

				offset3d = transform.position - hit.point;
			}

			// The offset keeps the grab point fixed relative to the object at its screen depth.
			offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
			canZoom = false;
		}

		private void OnMouseDrag()
		{
			dragging = true;
			Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
			Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;

			// For the XZ plane, the mouse ray is intersected with a horizontal plane through the
			// object instead.
			if (allowX == true && allowZ == true && allowY == false)
			{
				Plane plane = new Plane(Vector3.up, transform.position);
				Ray ray = Camera.main.ScreenPointToRay(curScreenPoint);

				float dis;
				if (plane.Raycast(ray, out dis))
				{
					curPosition = ray.GetPoint(dis) + offset3d;

					Debug.DrawLine(curPosition, curPosition + offset);
				}
			}

			// Disallowed axes keep Value's components. For example, with only Y allowed, the
			// result is (Value.x, cur.y, Value.z).
			curPosition = new Vector3(allowX == true ? curPosition.x : Value.x, allowY == true ? curPosition.y : Value.y, allowZ == true ? curPosition.z : Value.z);
			Value = curPosition;

			TriggerChange();
		}

		private void OnMouseUp()
		{
			if (dragging == true && previousValue != Value)
			{
				TriggerChangeDone();
			}

			dragging = false;
			canZoom = true;
		}
	}
}
