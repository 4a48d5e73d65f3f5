/*
 * Request that sends a target pose to the suit with the SET_POSITION command, converting Unity
 * coordinates to NED first.
 */
using System;
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking {
    internal partial class SuitPositionSetRequest : SuitSimpleRequest {
        private Quaternion quat;
        private Vector3 pos;

        public SuitPositionSetRequest(Smartsuit actor, Action<CommandAck> onResponse, Action onFail, Quaternion quat,Vector3 pos) : base(actor, onResponse, onFail, (byte)SmartsuitCommandMSG.SET_POSITION) {
            this.quat = quat;
            this.pos = pos;
        }

        public override byte[] GetBytesToSend() {
            // The suit expects NED axes, so both the rotation and the position are converted
            // before packing.
            var rot = ReferenceSpace.UnityInNED(quat );
            var poss = ReferenceSpace.Unity2NED(pos);

            SmartsuitTransform transform = new SmartsuitTransform();
            // The header carries the same command byte that is passed to the base constructor.
            transform.SetHeader( SmartsuitCommandMSG.SET_POSITION);

            transform.SetPosition(  poss);
            transform.SetRotation(rot);
            return transform.ByteArray();
        }
        public override string ToString() {
            return "ISuitRequest:SetPosition";
        }

    }
}
