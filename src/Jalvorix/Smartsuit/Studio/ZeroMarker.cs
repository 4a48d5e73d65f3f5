/*
 * Places a see-through marker for a suit actor and uses it to re-zero that actor's position and
 * heading. SetActor or SetPrimary places and colours the marker. CenterActor schedules Zero, which
 * snaps the actor to the marker using a heading that all markers share through static fields.
 * Clear and ResetActor put the actor at the marker with no rotation and mark that heading to be
 * recomputed on the next Zero.
 */
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class ZeroMarker : MonoBehaviour
    {
        public Renderer circle;
        public Renderer arrow;
        public SmartsuitActor actor;
        public float cooldown;
        /// <summary>
        /// These are shared by all markers: the first Zero after a Clear stores the heading, and
        /// later Zero calls on any marker reuse it.
        /// </summary>
        public static bool globalSet;
        public static Quaternion globalRotation;
        public static bool useActorColor;
        float freezeactor = 0;
        Quaternion currentRotation;
        Vector3 frozenpos, currentPosition;
        // The marker is see-through; a profile colour keeps this alpha.
        public Color DefaultColor = new Color(1f, 1f, 1f, 0.5f);

        public void CenterActor(float delay) {
            freezeactor = delay * 2;
            // Zero runs by name after delay seconds, while freezeactor is set to twice that delay
            // and counted down in Update.
            Invoke("Zero", delay);
        }

        public void ResetActor() {
            Clear();
            freezeactor = 6;
            BodyModel mm = new BodyModel();
            mm.body = actor.dimensions;
            // frozenpos is the marker position raised by the hip height that BodyModel computes
            // from the actor's body dimensions.
            frozenpos = base.transform.position + Vector3.up * mm.HipHeight;
        }

        public void Peak() {
        }

        void Update() {
            if(freezeactor>0) {
                freezeactor -= Time.deltaTime;
            }
        }

        public void SetActor(SmartsuitActor setactor, int count) {
            gameObject.SetActive(true);
            // Markers are spaced one unit apart along x by their index, so count 2 puts this one
            // at (2, 0, 0).
            transform.position = Vector3.right * count;
            actor = setactor;
            // This uses the actor's profile colour only when useActorColor is set, and the default
            // colour otherwise.
            UpdateColor(!useActorColor);
        }

        public void SetPrimary() {
            UpdateColor(true);
            transform.position = Vector3.zero;
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        void UpdateColor(bool reset = false) {
            if(reset) {
                circle.material.color = DefaultColor;
            } else {
                // Without a profile, the marker keeps its previous colour.
                if(actor.HasProfile) {
                    Color prof = actor.dimensions.ProfileColor;
                    prof.a = DefaultColor.a;
                    circle.material.color = prof;
                    Debug.Log(prof);
                } else
                    Debug.Log(actor.name + " has no profile to pick color from.");
            }
        }

        Quaternion Forward() {
            if(actor == null) return Quaternion.identity;
            Vector3 frw = actor.Forward();
            Vector3 tofwd = Vector3.forward;
            Vector3 ortho = Vector3.Cross(tofwd, Vector3.up);
            // This is the signed yaw between the actor's facing and world forward. Here ortho is
            // Cross(forward, up) = (-1, 0, 0), so an actor facing -x gives 90 with a positive
            // sign, and the result turns world forward toward +x.
            float angle = Vector3.Angle(frw, tofwd) * Mathf.Sign(Vector3.Dot(frw, ortho));
            return Quaternion.AngleAxis(angle, Vector3.up);            
        }

        void Clear() {
            if (actor == null) return;
            actor.SetSmartsuitTransform(transform.position, Quaternion.identity);
            // The transform is reported through callbacks, and the failure callback only logs,
            // leaving the stored rotation and position unchanged.
            actor.GetSmartsuitTransform((result) => {
                Debug.Log("Got rotation and position: " + result.Rotation + " _ " + result.Position);
                currentRotation = result.Rotation;
                currentPosition = result.Position;
            }, () => {
                Debug.Log("it failed.");
            });
            // This forces the next Zero on any marker to recompute the shared heading.
            globalSet = false;
            UpdateColor(!useActorColor);
        }

        void Zero() {
            if(actor == null) return;
            if(!globalSet) {
                globalRotation = Forward();
                globalSet = true;
            }
            actor.SetSmartsuitTransform(transform.position, globalRotation);
        }
    }
}
