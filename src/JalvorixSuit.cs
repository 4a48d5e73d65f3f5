/*
 * Holds the latest sensor data of one suit, keyed by string ids. Each id has a rotation ring
 * buffer that also carries raw vectors, position and velocity, and there are separate maps for
 * camera poses and colors, plus a face record. setRotation creates a rotation buffer the first
 * time an id is used, while setVector and setPosition index the dictionary directly and need that
 * buffer to exist already. The other getters fall back to identity, zero or a time of -1 for
 * unknown ids, and the Try variants also report whether the id was found. rotationBuffer answers
 * queries by recency, by timestamp or by closest angle, while positionBuffer keeps a shifting list
 * of positions with their times in w.
 */
using System.Collections.Generic;
using UnityEngine;



public partial class JalvorixSuit
{
    /// <summary>
    /// this buffer remembers the most recent recents rotations AND measured timestamps
    /// </summary>
    public partial class rotationBuffer
    {
        /// <summary>
        /// this is the data that it remembers
        /// </summary>
        Quaternion latestRotation;
        /// <summary>
        /// One reading: the orientation, its timestamp in seconds and, when supplied, an
        /// acceleration.
        /// </summary>
        public struct rotationState { public Quaternion rotation; public float time; public Vector3 acceleration; }
        /// <summary>
        /// A ring of 15 readings where lastwrite is the index of the newest. Once the ring has
        /// wrapped, the slot after lastwrite holds the oldest reading.
        /// </summary>
        public rotationState[] rotations;
        /// <summary>
        /// Side values written through setVector and setPosition; adding readings to the ring does
        /// not change them.
        /// </summary>
        public Vector3 rawAccel, rawMag, rawGyro, position, velocity;

        public int lastwrite;
        public int errors;
        public rotationBuffer()
        {
            rotations = new rotationState[15];
            lastwrite = 0;
            errors = 0;
        }

        /// <summary>
        /// Returns the index n readings away from the newest, wrapped once. With lastwrite 2,
        /// slot(-1) is 1 and slot(-3) is 14.
        /// </summary>
        internal int slot(int n)
        {
            if (n > rotations.Length) { n = -rotations.Length; }
            int success = lastwrite + n;
            if (success < 0) { success += rotations.Length; }
            if (success > rotations.Length - 1) { success -= rotations.Length; }
            return success;
        }
        /// <summary>
        /// A plain modulo over cap using Mathf.Repeat, which also handles negatives: slot(-1, 15)
        /// is 14 and slot(15, 15) is 0.
        /// </summary>
        internal int slot(int n, int cap)
        {
            return Mathf.FloorToInt(Mathf.Repeat(n, cap));
        }

        public Vector3 lastAcceleration
        {
            get
            {
                // Add stores the acceleration at lastwrite, the newest slot.
                return rotations[lastwrite].acceleration;
            }
        }


        /// <summary>
        /// when new data is added, keep it in this dedicated variable, but also push it into the buffer
        /// </summary>
        /// <param name="addRotation"></param>
        public Quaternion Latest { get { return latestRotation; } }

        /// <summary>
        /// The slot right after the newest; once 15 readings have been added, this is the oldest
        /// one still kept.
        /// </summary>
        public Quaternion LastinBuffer
        {
            get
            {
                return rotations[slot(lastwrite + 1, rotations.Length)].rotation;
            }
        }

        /// <summary>
        /// A negative stamp, the default, is replaced by Time.time. The reading goes into the next
        /// ring slot, overwriting the oldest, and lastwrite moves there so that slot(0) is this
        /// reading.
        /// </summary>
        public void Add(Quaternion addRotation, float stamp = -1)
        {
            int newSlot = slot(lastwrite + 1, rotations.Length);
            if (stamp < 0)
            {
                stamp = Time.time;
            }
            rotations[newSlot].rotation = addRotation;
            rotations[newSlot].time = stamp;
            lastwrite = newSlot;
            Filter(3);
            latestRotation = addRotation;
        }
        /// <summary>
        /// Same steps as the other Add, but it also stores the acceleration that lastAcceleration
        /// returns.
        /// </summary>
        public void Add(Quaternion addRotation, Vector3 addaccel, float stamp = -1)
        {
            int newSlot = slot(lastwrite + 1, rotations.Length);
            if (stamp < 0)
            {
                stamp = Time.time;
            }
            rotations[newSlot].rotation = addRotation;
            rotations[newSlot].time = stamp;
            rotations[newSlot].acceleration = addaccel;
            lastwrite = newSlot;
            latestRotation = addRotation;
        }
        
        /// <summary>
        /// sample the rotation data at a certain time interval ago
        /// </summary>
        /// <param name="rewind">how far back, in seconds</param>
        /// <returns></returns>
        public Quaternion atTime(float rewind)
        {
            float latestTime = rotations[lastwrite].time;
            float looktime = (rewind <= 0) ? (latestTime + rewind) : (rewind);// if negative, look in seconds beore now, if positive, sample at absolute time
            // Walks backwards through 13 slots, starting one reading before the newest, so the
            // newest is never returned here. Example: with the newest stamped 10.0 and rewind
            // -0.5, looktime is 9.5, and the first older reading stamped at or before 9.5 is
            // returned.
            for (int i = 1; i < rotations.Length - 1; i++)
            {
                if (rotations[slot(-i)].time <= looktime) { return rotations[slot(-i)].rotation; }//-1 is the most recent, this is a linear scan
            }
            return LastinBuffer;// if nothing was found, this is the oldest reading currently remembered

        }

        /// <summary>
        /// sample the rotation data at a certain tick offset from the most recent
        /// </summary>
        /// <param name="rewind">how far back, in readings [default:latest]</param>
        /// <returns></returns>
        public Quaternion atTime(int rewind)
        {
            // A negative rewind counts readings back: with lastwrite 2, rewind -3 gives Repeat(-1,
            // 15), which is 14. Zero or positive returns the newest reading.
            if (rewind < 0)
            {
                return rotations[slot(lastwrite + rewind, rotations.Length)].rotation;
            }
            else
            {
                return Latest;
            }
        }

        public void Filter(int range)
        {

        }




        /// <summary>
        /// Takes a certain selection of the most recent readings, and averages it, then returns the average direction.
        /// if no direction is found (the rotation is too erratic to pick an average) then look to the next
        /// </summary>
        /// <param name="samplecount">the amount of readings at the front of the ring-buffer to sample</param>
        /// <returns></returns>
        public Quaternion sample(int samplecount)
        {
            // Sums the forward and up axes of the samplecount newest readings, starting with the
            // newest. LookRotation only uses the directions, so the sums work as averages without
            // dividing.
            Vector3 averageFwd = Vector3.zero;
            Vector3 averageUp = Vector3.zero;
            for (int i = 0; i < samplecount; i++)
            {
                // slot(-i) is i readings before the newest.
                Quaternion self = rotations[slot(-i)].rotation;
                averageFwd += (self * Vector3.forward);
                averageUp += (self * Vector3.up);
            }
            return Quaternion.LookRotation(averageFwd, averageUp);
        }

        public float bestMatch(Quaternion target)
        {
            // Only readings within 90 degrees of target can win. If none does, bestIndex stays at
            // the newest and the result is 0.
            float bestMatch = 90f;
            int bestIndex = lastwrite;
            // Covers the 14 newest readings, with i = 0 being the newest.
            for (int i = 0; i < rotations.Length - 1; i++)
            {
                int index = slot(-i);
                float angleOffset = Quaternion.Angle(target, rotations[index].rotation);
                if (angleOffset < bestMatch)
                {
                    bestMatch = angleOffset;
                    bestIndex = index;
                }
            }
            // Returns the age of the best match relative to the newest reading: a match stamped
            // 9.8 with the newest at 10.0 returns 0.2 seconds.
            return time - rotations[bestIndex].time;

        }


        public float time
        {
            get
            {
                return rotations[lastwrite].time;
            }
        }
        public Quaternion rotation
        {
            get
            {
                return Latest;
            }
        }
        /// <summary>
        /// The reading just before the newest; testRotationBuffer compares it with rotation.
        /// </summary>
        public Quaternion history
        {
            get
            {
                return rotations[slot(-1)].rotation;
            }
        }
    }

    /// <summary>
    /// this buffer remembers the most recent positions AND measured timestamps
    /// </summary>
    public class positionBuffer
    {
        /// <summary>
        /// this is the data that it remembers
        /// </summary>
        private Vector4[] positions;
        /// <summary>
        /// By default the buffer holds 100 positions.
        /// </summary>
        public positionBuffer()
        {
            positions = new Vector4[100];

        }
        public positionBuffer(int size)
        {
            positions = new Vector4[size];
        }

        /// <summary>
        /// Moves every entry one slot older, dropping the last one, then stores the new position at
        /// index 0 with Time.time in w. The cost grows with the buffer size.
        /// </summary>
        public void Add(Vector3 newPosition)
        {
            for (int i = positions.Length - 1; i > 0; i--)
            {
                positions[i] = positions[i - 1];
            }
            Vector4 newValue = newPosition;
            newValue.w = Time.time;
            positions[0] = newValue;
        }

        public int getSize()
        {
            return positions.Length;
        }
        public Vector3[] getPositions()
        {
            Vector3[] output = new Vector3[positions.Length];
            for (int i = 0; i < positions.Length; i++) {
                output[i] = positions[i];
            }
            return output;
        }

        public void DrawPositions(Color color)
        {
            for (int i = 0; i < positions.Length - 1; i++)
            {
                Debug.DrawLine(positions[i], positions[i + 1], color);
            }
        }

        /// <summary>
        /// The oldest slot; until the buffer has filled, it is still the zero vector.
        /// </summary>
        public Vector3 First
        {
            get
            {
                return positions[positions.Length - 1];
            }
        }
        /// <summary>
        /// Index 0, where Add writes, so this is the newest position.
        /// </summary>
        public Vector3 Last
        {
            get
            {
                return positions[0];
            }
        }

        public Vector3 Sample(int range)
        {
            // Averages the range newest entries, with range clamped to between 1 and the buffer
            // size. Slots not yet written count as zero, which pulls early averages toward the
            // origin.
            range = Mathf.Clamp(range, 1, positions.Length);
            Vector3 total = Vector3.zero;
            for (int i = 0; i < range; i++)
            {
                total += (Vector3)positions[i];
            }
            return total / range;
        }

        /// <summary>
        /// A negative rewind returns the newest position stamped strictly before Time.time +
        /// rewind, or the oldest slot if none is. Zero or positive returns the newest position.
        /// </summary>
        public Vector3 atTime(float rewind)
        {
            if (rewind < 0)
            {
                float looktime = Time.time + rewind;
                for (int i = 0; i < positions.Length; i++)
                {
                    if (positions[i].w < looktime) { return positions[i]; }
                }
                return positions[positions.Length - 1];
            }
            else
            {
                return Last;
            }
        }



    }

    /// <summary>
    /// All three maps use the same string ids and are filled by the set methods below.
    /// </summary>
    public Dictionary<string, rotationBuffer> rotations;
    public Dictionary<string, cameraBuffer> cameras;
    public Dictionary<string, colorBuffer> colors;
    /// <summary>
    /// frame counts updates per id, starting at 0 on the first setCamera; every update sets read
    /// back to false.
    /// </summary>
    public struct cameraBuffer { public Vector3 Tvec, Rvec; public float time; public bool read; public int frame; }
    public struct colorBuffer { public Color color; public float time; }
    public JalvorixFace face;
    public string ipAddress;
    public string notes;

    public JalvorixSuit()
    {
        rotations = new Dictionary<string, rotationBuffer>();
        cameras = new Dictionary<string, cameraBuffer>();
        colors = new Dictionary<string, colorBuffer>();
        face = new JalvorixFace();
        ipAddress = string.Empty;
    }
    /// <summary>
    /// Counts the known ids across rotations, cameras and colors, plus one when the face's time is
    /// positive, as setFace stamps it.
    /// </summary>
    public int count
    {
        get
        {
            int count = rotations.Count + cameras.Count + colors.Count;
            if (face.time > 0)
            {
                count += 1;
            }
            return count;
        }
    }
    /// <summary>
    /// Counts the rotation buffers whose newest reading is less than one second old.
    /// </summary>
    public int activeRotations
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<string, rotationBuffer> kvp in rotations)
            {
                if (Time.time - kvp.Value.time < 1f)
                {
                    count++;
                }
            }
            return count;
        }
    }


    public void setCamera(string id, Vector3 Tvec, Vector3 Rvec)
    {
        cameraBuffer buffer = new cameraBuffer();
        buffer.Tvec = Tvec;
        buffer.Rvec = Rvec;
        buffer.time = Time.time;
        buffer.read = false;
        if (cameras.ContainsKey(id))
        {
            // Carries the frame counter forward, so an id set three times ends with frame 2.
            int prev_frame = cameras[id].frame;
            buffer.frame = prev_frame + 1;
            cameras[id] = buffer;
        }
        else
        {
            cameras.Add(id, buffer);
        }
    }

    public cameraBuffer getCamera(string id)
    {
        cameraBuffer buffer;
        // An unknown id yields a default pose with time -1 and read true. A stored entry always
        // has read false when written and a non-negative time.
        if (!cameras.TryGetValue(id, out buffer))
        {
            buffer.time = -1;
            buffer.read = true;
        }
        return buffer;

    }

    public bool hasRotationFor(string id)
    {
        return rotations.ContainsKey(id);
    }

    /// <summary>
    /// Creates the buffer on first use of an id, so later getters and setVector calls can find it.
    /// </summary>
    public void setRotation(string id, Quaternion rot)
    {
        if (!rotations.ContainsKey(id)) { rotations.Add(id, new rotationBuffer()); }
        rotations[id].Add(rot);
    }
    public void setRotation(string id, Quaternion rot, Vector3 accel)
    {
        if (!rotations.ContainsKey(id)) { rotations.Add(id, new rotationBuffer()); }
        rotations[id].Add(rot, accel);
    }
    public enum rawVector
    {
        Accel,
        Mag,
        Gyro,
        Velocity,
        Position
    }

    /// <summary>
    /// Uses the dictionary indexer, so an id that has never had a rotation set throws
    /// KeyNotFoundException.
    /// </summary>
    public void setVector(string id, rawVector raw, Vector3 vec)
    {
        switch (raw)
        {
            case rawVector.Accel:
                rotations[id].rawAccel = vec;
                break;
            case rawVector.Mag:
                rotations[id].rawMag = vec;
                break;
            case rawVector.Gyro:
                rotations[id].rawGyro = vec;
                break;
            case rawVector.Position:
                rotations[id].position = vec;
                break;
            case rawVector.Velocity:
                rotations[id].velocity = vec;
                break;
            default:
                break;
        }
    }

    public Vector3 getVector(string id, rawVector raw)
    {
        switch (raw)
        {
            case rawVector.Accel:
                return rotations[id].rawAccel;
            case rawVector.Mag:
                return rotations[id].rawMag;
            case rawVector.Gyro:
                return rotations[id].rawGyro;
            case rawVector.Position:
                return rotations[id].position;
            case rawVector.Velocity:
                return rotations[id].velocity;
            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Like setVector, this needs the id to already have a rotation buffer. The overload taking
    /// doVelocity stores the position the same way.
    /// </summary>
    public void setPosition(string id, Vector3 pos)
    {
        rotations[id].position = pos;
    }
    public void setPosition(string id, Vector3 pos, bool doVelocity)
    {
        rotations[id].position = pos;
        // Currently does not support velocity estimation.
    }

    public Vector3 getPosition(string id)
    {
        if (rotations.ContainsKey(id))
        {
            return rotations[id].position;
        }
        else
        {
            return Vector3.zero;
        }
    }
    public Quaternion getRotation(string id)
    {
        if(rotations.ContainsKey(id))
        {
            return rotations[id].Latest;
        }
        else
        {
            return Quaternion.identity;
        }
    }
    public Vector3 getVelocity(string id)
    {
        if (rotations.ContainsKey(id))
        {
            return rotations[id].velocity;
        }
        else
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Unlike getVelocity, this also reports whether the id exists.
    /// </summary>
    public bool TryGetVelocity(string id, out Vector3 outVelocity)
    {
        if(rotations.ContainsKey(id))
        {
            outVelocity = rotations[id].velocity;
            return true;
        }
        else
        {
            outVelocity = Vector3.zero;
            return false;
        }
    }

    public Vector3 getAcceleration(string id)
    {
        if (rotations.ContainsKey(id))
        {
            return rotations[id].lastAcceleration;
        }
        else
        {
            return Vector3.zero;
        }
    }

    public void resetAllVelocity()
    {
        foreach (KeyValuePair<string, rotationBuffer> kvp in rotations)
        {
            kvp.Value.velocity = Vector3.zero;
        }
    }

    public bool TryGetRotation(string id, out Quaternion rotation)
    {
        if (rotations.ContainsKey(id))
        {
            rotation = rotations[id].Latest;
            return true;
        }
        else
        {
            rotation = Quaternion.identity;
            return false;
        }
    }

    /// <summary>
    /// Averages the given number of newest readings through rotationBuffer.sample instead of taking
    /// only the latest.
    /// </summary>
    public bool TryGetRotation(string id, out Quaternion rotation, int samples)
    {
        if (rotations.ContainsKey(id))
        {
            rotation = rotations[id].sample(samples);
            return true;
        }
        else
        {
            rotation = Quaternion.identity;
            return false;
        }
    }

    /// <summary>
    /// rewind goes to the float atTime. Zero or negative means seconds before the newest reading;
    /// positive means an absolute time.
    /// </summary>
    public bool TryGetRotation(string id, float rewind, out Quaternion rotation)
    {
        if (rotations.ContainsKey(id))
        {
            rotation = rotations[id].atTime(rewind);
            return true;
        }
        else
        {
            rotation = Quaternion.identity;
            return false;
        }
    }

    /// <summary>
    /// True once any id has received a rotation.
    /// </summary>
    public bool WasEverConnected()
    {
        return rotations.Count > 0;
    }

    public void setColor(string id, Color color)
    {
        colorBuffer buffer = new colorBuffer();
        buffer.color = color;
        buffer.time = Time.time;
        if (colors.ContainsKey(id))
        {
            colors[id] = buffer;
        }
        else
        {
            colors.Add(id, buffer);
        }
    }

    /// <summary>
    /// Unknown ids return transparent black with time -1.
    /// </summary>
    public colorBuffer getColor(string id)
    {
        colorBuffer buffer;
        if (colors.TryGetValue(id, out buffer))
        {
            return buffer;
        }
        else
        {
            buffer = new colorBuffer();
            buffer.color = new Color(0, 0, 0, 0);
            buffer.time = -1;
            return buffer;
        }

    }


    /// <summary>
    /// Stamps the face with the current time, which the count property checks.
    /// </summary>
    public void setFace(JalvorixFace newface)
    {
        newface.time = Time.time;
        face = newface;
    }

    /// <summary>
    /// Tests only the step from the previous reading to the newest. The total angle, and the angle
    /// through which each of the forward, up and left axes turns under the relative rotation, must
    /// all stay within cap degrees.
    /// </summary>
    public static bool testRotationBuffer(JalvorixSuit.rotationBuffer buffer, float cap)
    {
        if (Quaternion.Angle(buffer.history, buffer.rotation) > cap)
        {
            return false;
        }
        // The rotation that takes history to rotation, expressed in history's frame.
        Quaternion rot = Quaternion.Inverse(buffer.history) * buffer.rotation;

        Vector3 rotatedX = rot * Vector3.forward;
        if (Vector3.Angle(Vector3.forward, rotatedX) > cap)
        {
            return false;
        }
        Vector3 rotatedY = rot * Vector3.up;
        if (Vector3.Angle(Vector3.up, rotatedY) > cap)
        {
            return false;
        }
        Vector3 rotatedZ = rot * Vector3.left;
        if (Vector3.Angle(Vector3.left, rotatedZ) > cap)
        {
            return false;
        }
        return true;
    }


}
