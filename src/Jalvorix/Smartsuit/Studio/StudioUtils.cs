/*
 * Turns one recorded packet into a Frame. The packet holds three ASCII bytes, a flag byte, then
 * fixed 60-byte sensor records: a 4-byte word of packed byte fields, 13 floats and a microsecond
 * counter. The Frame is marked as playback and given the loopback address, and its timestamp comes
 * from sensor 1's counter.
 */
using System;
using System.Text;
using System.Net;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// 
    /// Utility functions used to parse raw packets
    /// 
    /// </summary>
    public class StudioUtils
    {
        /// <summary>
		///     Parse a Frame (packet) from byte buffer(data).
		/// </summary>
		/// <param name="data">Packet as buffer</param>
		/// <returns>Frame</returns>
		public static Frame ParseFrame(byte[] data)
        {
            // Offset 4 skips the three text bytes and the flag byte; the text is read from bytes 0
            // to 2.
            int position = 4;
            string playbackTail = Encoding.ASCII.GetString(data, 0, position - 1);
            // Bytes left after the whole 60-byte records are ignored: a 1154-byte packet gives
            // (1154 - 4) / 60 = 19 sensors.
            int numSensors = (data.Length - position) / 60;
            // << binds tighter than &, so each test masks one bit of byte 3, bits 7 down to 3. A
            // flag byte of 0x30 sets fused data and body model only, and bits 0 to 2 are not read.
            bool isRunningNobody = (data[3] & 1 << 7) != 0;
            bool isUsingLightData = (data[3] & 1 << 6) != 0;
            bool isUsingFuseData = (data[3] & 1 << 5) != 0;
            bool isRunningBodyModel = (data[3] & 1 << 4) != 0;
            bool isDataStreaming = (data[3] & 1 << 3) != 0;
            float alternateTime = 0f;
            
            Frame frame = new Frame(playbackTail,IPAddress.Parse("127.0.0.1"), numSensors, isRunningNobody, isUsingLightData, isUsingFuseData, isRunningBodyModel, isDataStreaming, alternateTime, new SuitDataState { isPlayback = true });

            for (int i = 0; i < numSensors; i++)
            {
                // BitConverter reads in the platform's byte order, so on little-endian hosts the
                // record's first byte becomes addr and its fourth becomes command. Reads then
                // advance 4 bytes at a time, with gyro stored before magnetometer.
                uint miscByte = System.BitConverter.ToUInt32(data, position);
                position += 4;
                frame.sensors[i].addr = (byte)(miscByte & 0x000000ff);
                frame.sensors[i].isAnotherSensorConnected = (byte)(miscByte >> 8 & 0x000000ff);
                frame.sensors[i].behavior = (byte)(miscByte >> 16 & 0x000000ff);
                frame.sensors[i].command = (byte)(miscByte >> 24 & 0x000000ff);
                frame.sensors[i].acceleration.x = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].acceleration.y = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].acceleration.z = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].quaternion.w = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].quaternion.x = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].quaternion.y = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].quaternion.z = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].gyro.x = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].gyro.y = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].gyro.z = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].magnetometer.x = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].magnetometer.y = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].magnetometer.z = System.BitConverter.ToSingle(data, position);
                position += 4;
                frame.sensors[i].microseconds = System.BitConverter.ToUInt32(data, position);
                position += 4;
            }
            // Seconds from sensor index 1's microseconds, so 2500000 gives 2.5; with one sensor or
            // none, the timestamp is 0.
            frame.timestamp = frame.sensors.Length <= 1 ? 0 : (float)frame.sensors[1].microseconds / 1000000f;
            return frame;
        }
    }
}
