using System.IO;
using UnityEngine;

namespace xsens {
    /// <summary>
    /// Reads exactly MvnSegmentCount segments of seven 4-byte values each, 28 bytes per segment.
    /// Each segment fills eight doubles: an id, a position divided by 100, and a rotation stored as
    /// quaternion w, x, y, z.
    /// </summary>
    class XsEulerPacket : XsDataPacket {
        public XsEulerPacket(byte[] readData):
            base(readData) {

        }

        protected override double[] parsePayload(System.IO.BinaryReader br) {
            double[] ret = new double[XsMvnPose.MvnSegmentCount*8]; // ret[0] nr∑tag, ret[1-3] pos ret[4-7] quaternion

            int segcnt = 0;
            int pos=0;
            while (segcnt!=XsMvnPose.MvnSegmentCount) {
                ret[pos] = convert32BitInt(br.ReadBytes(4));
                ret[pos+1] = (double)convert32BitFloat(br.ReadBytes(4)) / 100;
                ret[pos+2] = (double)convert32BitFloat(br.ReadBytes(4)) / 100;
                ret[pos+3] = (double)convert32BitFloat(br.ReadBytes(4)) / 100;

                float x = (float)convert32BitFloat(br.ReadBytes(4));
                float y = (float)convert32BitFloat(br.ReadBytes(4));
                float z = (float)convert32BitFloat(br.ReadBytes(4));

                // The three Euler floats become a Unity quaternion with y and z negated, for
                // example (10,20,30) is built as Euler(10,-20,-30).
                Quaternion q = Quaternion.Euler(new Vector3(x, -y, -z));
                ret[pos + 4] = q.w;
                ret[pos + 5] = q.x;
                ret[pos + 6] = q.y;
                ret[pos + 7] = q.z;
                segcnt++;
                pos += 8;
            }
            return ret;
        }
    }
}
