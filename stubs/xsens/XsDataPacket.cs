// Stands in for the Xsens MVN streaming sample: a datagram is a 24-byte header then a payload of big-endian values.
using System;
using System.IO;

namespace xsens
{
    public static class XsMvnPose
    {
        public const int MvnSegmentCount = 23;
    }

    public abstract class XsDataPacket
    {
        protected double[] payloadData;

        protected XsDataPacket(byte[] readData)
        {
            using (var br = new BinaryReader(new MemoryStream(readData)))
            {
                br.ReadBytes(24);
                payloadData = parsePayload(br);
            }
        }

        protected abstract double[] parsePayload(BinaryReader br);

        protected int convert32BitInt(byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }

        protected float convert32BitFloat(byte[] bytes)
        {
            return BitConverter.Int32BitsToSingle(convert32BitInt(bytes));
        }
    }
}
