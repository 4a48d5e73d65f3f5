using UnityEngine;
using System.Collections.Generic;

namespace UniOSC{
	public class OSCForward : UniOSCEventDispatcher {

        public bool isUdoo = true;
        /// <summary>
        /// Maps an incoming sensor id (key) to the id the board uses (value).
        /// </summary>
        public Dictionary<string, string> sensorMap = new Dictionary<string, string>(){
            {"40", "30"},
            {"41", "31"},
            {"20", "21"},
            {"21", "22"},
            {"22", "23"},
            {"60", "41"},
            {"61", "42"},
            {"62", "43"},
        };   // the key sensorId + the corresponding value is the sensor id used by udoo

        public void SendSensorData(string sensorId, Quaternion q, Vector3 accel){
            // Clears data left from the previous message before new values are appended.
            ClearData();// reset the data first

            if(isUdoo){  // remap the value here
                // Unmapped ids and empty mappings send nothing at all.
                if(!sensorMap.ContainsKey(sensorId) || string.IsNullOrEmpty(sensorMap[sensorId])){
                    return;
                }
                AppendData(sensorMap[sensorId]);
            }else{
               AppendData(sensorId);
            }

            // Order is id, then x, y, z, w; the receiver depends on it. The accel argument is not
            // sent.
            AppendData(q.x);
            AppendData(q.y);
            AppendData(q.z);
            AppendData(q.w);

            SendOSCMessage();
        }
	}
}
