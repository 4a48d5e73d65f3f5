 /*
  * Collects timed samples from one actor's MachineRecorder and exports them as CSV. ShowPanel
  * binds the panel to an actor, adding a MachineRecorder if it has none and clearing the samples
  * when the actor changes. GrabFrame starts a session that Update advances: delay seconds of
  * countdown, then recordTime seconds in which ML_Data samples are stored at about fps per second.
  * Export writes mlData to export_ML.csv under Application.dataPath, and Reset empties it. Update
  * runs only while the panel's GameObject is active, so hiding the panel pauses a session.
  */
 using System.Collections.Generic;
 using Jalvorix.Studio;
 using System.Text;
using System.Globalization;
using UnityEngine.UI;
using System.IO;
using UnityEngine;
namespace Jalvorix.Smartsuit.Studio.Research
{
    public class MachineLearningPanel : MonoBehaviour
    {
        static public MachineLearningPanel I;
        
        SmartsuitStudioActor actor;
        MachineRecorder mlRecorder;
        
        bool record = false;
        public Text suitname;
        public Text frames;
        public float fps =20;
        public float delay = 7;
        public float recordTime=60;
        float timePassed = 0;

        bool grabbing;
        
        public Text statusTxt;

        private float RemainingDelayTime
        {
            get
            {
                return Mathf.Max(delay - timePassed, 0);
            }
        }
        
        private float RemainingRecordTime
        {
            get
            {
                // Counts from the session start, so with the defaults (delay 7, recordTime 60)
                // sampling runs from 7 s to 67 s of timePassed.
                return Mathf.Max(delay + recordTime - timePassed, 0);
            }
        }
        
        void Awake()
        {
            I = this;
        }

        void Start()
        {
            HidePanel();
        }
        float lastGrabbedFrame = 0;

        void Update()
        {
            if (grabbing)
            {
                timePassed += Time.deltaTime;
                // Sets grabbing to false, but the rest of this block still runs once;
                // RemainingRecordTime is then 0, so no sample is stored.
                if (timePassed >= delay+recordTime)
                {
                    grabbing = false;
                }

                if (RemainingDelayTime > 0)
                {
                    // Truncated, so 3.6 s left shows "Start in: 3".
                    statusTxt.text = "Start in: " + (int)RemainingDelayTime;
                }else if (RemainingRecordTime > 0)
                {
                    statusTxt.text = "Rec time : " + (int)RemainingRecordTime;
                    // Samples follow a fixed grid with a step of 0.05 s at fps 20. Example: the
                    // first sample at 10.00 sets lastGrabbedFrame to 10.00; an Update at 10.12
                    // stores one and moves it to 10.05, and one at 10.13 stores again (0.08 >
                    // 0.05) and moves it to 10.10, so late samples are caught up one per Update.
                    if (Time.time - lastGrabbedFrame > 1/fps)
                    {
                        StoreFrame();
                        // 0 marks the first sample of a session, which anchors the grid to the
                        // current time.
                        if (lastGrabbedFrame == 0)
                        {
                            lastGrabbedFrame = Time.time;
                        }
                        else
                        {
                            lastGrabbedFrame += 1 / fps;
                        }
                       
                        Debug.Log("T: "+Time.time+", NT:"+lastGrabbedFrame+", S:"+1/fps);
                    }
                }

                
            }
            else
            {
                // Outside a session the timers are reset, so the next GrabFrame starts with the
                // full delay.
                lastGrabbedFrame = 0;
                statusTxt.text = "doing nothing";
                timePassed = 0;
            }
            frames.text = "Frames : " + (mlData.Count);
        }


        List<ML_Data> mlData = new List<ML_Data>();
        public void Export()
        {
            if(mlData.Count == 0)
                return;
            // File.CreateText overwrites any earlier export at this path.
            string fullpath = Application.dataPath +"/export_ML.csv";
            if (!string.IsNullOrEmpty(fullpath))
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("index").Append(",");
                stringBuilder.Append("sensorCount").Append(",");
                // Header: index, sensorCount and the labels of the first sample only.
                foreach (var attribute in mlData[0].labels)
                {
                    stringBuilder.Append(attribute).Append(",");
                }
                // Drops the trailing comma after the last header column; with no labels it removes
                // the one after sensorCount.
                stringBuilder.Length -= 1;
                stringBuilder.Append("\n");
                int index = 0;
                foreach (var singleData in mlData)
                {
                    // Row layout: index, the constant 19, then x y z of every position, forward
                    // and up vector, every angle, and the timestamp with four decimals; rotations
                    // are not written.
                    stringBuilder.Append(index).Append(",");
                    stringBuilder.Append(19).Append(",");
                    foreach (var position in singleData.positions)
                    {
                        // Numbers are appended with the invariant culture, so the decimal separator
                        // never adds extra columns.
                        stringBuilder.Append(position.x.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(position.y.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(position.z.ToString(CultureInfo.InvariantCulture)).Append(",");
                    }
                    foreach (var data in singleData.forward)
                    {
                        stringBuilder.Append(data.x.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(data.y.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(data.z.ToString(CultureInfo.InvariantCulture)).Append(",");
                    }
                    foreach (var data in singleData.up)
                    {
                        stringBuilder.Append(data.x.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(data.y.ToString(CultureInfo.InvariantCulture)).Append(",");
                        stringBuilder.Append(data.z.ToString(CultureInfo.InvariantCulture)).Append(",");
                    }
                    foreach (var data in singleData.angles)
                    {
                        stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}", data).Append(",");
                    }
                    
                    stringBuilder.Append(singleData.timestamp.ToString("0.0000", CultureInfo.InvariantCulture));
                    stringBuilder.Append("\n");
                    
                    index++;
                }
                using (StreamWriter sw = File.CreateText(fullpath))
                {
                    sw.Write(stringBuilder.ToString());
                }
            }
        }

        public void Reset()
        {
            mlData.Clear();
            frames.text = "Frames : " + (mlData.Count);
        }
        void OnDestroy()
        {
            if (actor)
            {
                actor.OnNewFrame -= Actor_OnNewFrame;
            }
        }
            


        public void StoreFrame()
        {
            // Stores whatever GetML_Data returns at this moment; mlRecorder is set only by
            // ShowPanel, so it must run first.
            mlData.Add(mlRecorder.GetML_Data());
        }

        public void GrabFrame()
        {
            Debug.Log("Grabbing frame...");
            grabbing = true;
            record = true;
            
            
        }

        void Actor_OnNewFrame(ref Frame hub)
        {
        }
        public void ShowPanel(SmartsuitStudioActor actor)
        {
            // Samples from a previous actor are discarded on a switch; showing the same actor
            // again keeps them.
            if (actor != this.actor)
            {
                mlData.Clear();
                this.actor = actor;
                
                mlRecorder = actor.GetComponent<MachineRecorder>();
                if (!mlRecorder)
                {
                    mlRecorder = actor.gameObject.AddComponent<MachineRecorder>();
                }
                frames.text = "Frames : " + (mlData.Count);
            }
            // Removing before adding keeps a single subscription when ShowPanel is called
            // repeatedly for the same actor.
            actor.OnNewFrame -= Actor_OnNewFrame;
            actor.OnNewFrame += Actor_OnNewFrame;
            suitname.text = actor.HubID;
                
            gameObject.SetActive(true);
        }

        public void HidePanel()
        {
            // Unsubscribes before deactivating; the actor field is kept, so reopening for the same
            // actor keeps its samples.
            if (actor)
            {
                actor.OnNewFrame -= Actor_OnNewFrame;
            }
            gameObject.SetActive(false);
        }
    }
}
