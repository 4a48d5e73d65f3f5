/*
 * Converts between the suit's byte messages and typed values: sensor info records, body profiles,
 * command acks, transforms and geo info. Each parser skips a four-byte header and reads fields at
 * fixed offsets with BitConverter, in the machine's byte order. The outgoing structs (Body,
 * SmartsuitTransform, SmartsuitGeoInfo) are turned back into bytes by marshalling their field
 * order. BodyModel holds nine body dimensions plus a name and colour, and its body property maps
 * them to and from Body's segment lengths, so an edited profile is sent as
 * model.body.ToByteArray(). In BodyModel a negative dimension marks a value that ResetSize or
 * AutoSize filled in from the defaults.
 */
using System;
using System.Runtime.InteropServices;
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [Serializable]
    public struct SmartsuitSensorsInfo
    {
        internal byte first_buffer1 ; //buffer belang to uint32.
        internal byte first_buffer2 ;
        internal byte first_buffer3 ;
        internal byte first_buffer4 ;
        public SmartsuitSensorInfo[] details;

        /// <summary>
        /// Expects four header bytes followed by 60-byte records, one per sensor: 4 raw bytes, then
        /// seven uints, a four-uint id and three reserved uints (4+28+16+12 = 60). The count uses
        /// integer division, so trailing bytes that do not fill a record are ignored. For example,
        /// 124 bytes gives (124-4)/60 = 2 sensors.
        /// </summary>
        internal SmartsuitSensorsInfo(byte[] data)
        {
            int b=0;
            first_buffer1 = data[b];b++;
            first_buffer2 = data[b];b++;
            first_buffer3 = data[b];b++;
            first_buffer4 = data[b];b++;
            int _sensor_number=(data.Length - b) / 60;
            details=new SmartsuitSensorInfo[_sensor_number];
            // details holds structs, so each details[i].field assignment writes straight into the
            // array element.
            for (int i = 0; i <  _sensor_number; i++)
            {
                details[i].first_buffer1 =data[b];
                details[i].first_buffer2 =data[b+1];
                details[i].first_buffer3 =data[b+2];
                details[i].first_buffer4 =data[b+3];
                b=b+4;
                details[i].signature = BitConverter.ToUInt32(data, b); b += 4;
                details[i].version = BitConverter.ToUInt32(data, b); b += 4;
                details[i].boot_status = BitConverter.ToUInt32(data, b); b += 4;
                details[i].boot_version = BitConverter.ToUInt32(data, b); b += 4;
                details[i].is_Calibrated = BitConverter.ToUInt32(data, b); b += 4;
                details[i].epoch = BitConverter.ToUInt32(data, b); b += 4;
                details[i].calibrationID = BitConverter.ToUInt32(data, b); b += 4;

                details[i].id_unique = new uint[4];
                details[i].id_unique[0] = BitConverter.ToUInt32(data, b); b += 4;
                details[i].id_unique[1] = BitConverter.ToUInt32(data, b); b += 4;
                details[i].id_unique[2] = BitConverter.ToUInt32(data, b); b += 4;
                details[i].id_unique[3] = BitConverter.ToUInt32(data, b); b += 4;

                details[i].reserved = new uint[3];
                details[i].reserved[0] = BitConverter.ToUInt32(data, b); b += 4;
                details[i].reserved[1] = BitConverter.ToUInt32(data, b); b += 4;
                details[i].reserved[2] = BitConverter.ToUInt32(data, b); b += 4;
            }
        }
    }



    [Serializable]
    public struct Body
    {
        [HideInInspector]
        internal byte first_buffer; //buffer belang to uint32.
        [HideInInspector]
        internal byte first_buffer1;
        [HideInInspector]
        internal byte first_buffer2;
        [HideInInspector]
        internal byte first_buffer3;

        public float _head;
        public float _neck;
        public float _middle_back;
        public float _shoulder_blade;
        public float _upper_arm;
        public float _forearm;
        public float _hand;
        public float _low_back;
        public float _hip;
        public float _hip_width;
        public float _thigh;
        public float _leg;
        public float _foot_length;
        public float _foot_height;
        public float _foot_width;
        public float _foot_heel_offset;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        [HideInInspector]
        public byte[] name;

        /// <summary>
        /// Needs at least 100 bytes: a 4-byte header that is skipped, sixteen floats (64 bytes) in
        /// field order, then 32 name bytes. The header fields are zeroed here and only filled by
        /// ToByteArray.
        /// </summary>
        internal Body(byte[] data)
        {
            
            int i=4;
            first_buffer =0;
            first_buffer1 =0;
            first_buffer2 =0;
            first_buffer3 = 0;

            _head = BitConverter.ToSingle(data, i); i += 4;
            _neck = BitConverter.ToSingle(data, i); i += 4;
            _middle_back = BitConverter.ToSingle(data, i); i += 4;
            _shoulder_blade = BitConverter.ToSingle(data, i); i += 4;
            _upper_arm = BitConverter.ToSingle(data, i); i += 4;
            _forearm = BitConverter.ToSingle(data, i); i += 4;
            _hand = BitConverter.ToSingle(data, i); i += 4;
            _low_back = BitConverter.ToSingle(data, i); i += 4;
            _hip = BitConverter.ToSingle(data, i); i += 4;
            _hip_width = BitConverter.ToSingle(data, i); i += 4;
            _thigh = BitConverter.ToSingle(data, i); i += 4;
            _leg = BitConverter.ToSingle(data, i); i += 4;
            _foot_length = BitConverter.ToSingle(data, i); i += 4;
            _foot_height = BitConverter.ToSingle(data, i); i += 4;
            _foot_width = BitConverter.ToSingle(data, i); i += 4;
            _foot_heel_offset = BitConverter.ToSingle(data, i); i += 4;

            // The 32 name bytes hold the profile name in bytes 0 to 28 and an RGB colour in bytes
            // 29 to 31, which ProfileName and ProfileColor read separately.
            name = new byte[32];
            Buffer.BlockCopy(data, i, name, 0, 32);
        }

        public string ProfileName
        {
            get
            {
                
                // Only the first 29 bytes are decoded, so the colour bytes never show up in the
                // name. Trailing NULs from padding are trimmed. A missing or wrongly sized array
                // gives a single space.
                if(name!=null && name.Length==32)
                {
                    return System.Text.Encoding.ASCII.GetString(name,0, 29).TrimEnd('\0');
                }
                return " ";
            }
            set
            {
                // A fresh zeroed array replaces the old one, which also resets the colour bytes to
                // black. Set ProfileName before ProfileColor. A name longer than 29 ASCII bytes
                // overwrites the colour bytes.
                name = new byte[32];
                var byteArray = System.Text.Encoding.ASCII.GetBytes(value);

                Buffer.BlockCopy(byteArray, 0, this.name, 0, byteArray.Length);
                Array.Clear(name, byteArray.Length, name.Length - byteArray.Length);                
            }
        }

        public Color ProfileColor
        {
            get
            {
                if (name != null && name.Length == 32)
                {
                     // Each byte is scaled to 0..1. For example, 0x80 becomes 128/255, about
                     // 0.502.
                     return new Color(name[29] * 1.0f / 0xff, name[30] * 1.0f / 0xff, name[31] * 1.0f / 0xff);
                }
                return Color.white;
            }
            set
            {
                // Components are multiplied by 255 and truncated, not rounded, so 0.5 is stored as
                // 127. The name array must already exist.
                name[29] = (byte)(value.r *0xff);
                name[30] = (byte)(value.g * 0xff);
                name[31] = (byte)(value.b * 0xff);
            }
        }
        
        /// <summary>
        /// Sets all four header bytes to 0x58 on this instance, then marshals the struct field by
        /// field into a new array: 4 header bytes + 64 float bytes + 32 name bytes = 100 bytes. The
        /// MarshalAs attribute on name fixes that field at 32 bytes. Exceptions are logged, not
        /// thrown, and the finally block frees the unmanaged buffer in every case.
        /// </summary>
        internal byte[] ToByteArray()
        {
            first_buffer  = 0x58;
            first_buffer1 = 0x58;
            first_buffer2 = 0x58;
            first_buffer3 = 0x58;

            byte[] rawdata = null;
            IntPtr pointer = IntPtr.Zero;
            try
            {
                int size = Marshal.SizeOf(this);
                rawdata = new byte[size];
                pointer = Marshal.AllocHGlobal(size);
                Marshal.StructureToPtr(this, pointer, true);
                Marshal.Copy(pointer, rawdata, 0, size);
            }
            catch(Exception e)
            {
                Debug.LogError(e.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
            return rawdata;
        }
    }

    /// <summary>
    /// Editable body profile identified by uuid, which is also the value AsValue reports.
    /// Dimensions keep their sign. Positive values come from the user or from a decoded Body, and
    /// negative values come from the defaults, either directly or scaled by AutoSize. Every
    /// conversion to Body lengths uses absolute values.
    /// </summary>
    [Serializable]
    public class BodyModel:IValuable
    {
        public enum Dimension
        {
            TotalHeight,
            ShoulderHeight,
            HipHeight,
            AnkleHeight,
            ArmSpan,
            ShoulderWidth,
            HipWidth,
            FootLength,
            HeelOffset
        }
        [HideInInspector]
        public string uuid;
        internal string absolutePath;
        [HideInInspector]
        public string name;
        /// <summary>
        /// RGB colour bytes that the body getter copies into bytes 29 to 31 of Body.name.
        /// </summary>
        internal byte[] color = new byte[3];
        public float TotalHeight;
        public float ShoulderHeight;
        public float HipHeight;
        public float HipWidth;
        public float ShoulderWidth;
        public float ArmSpan;
        public float AnkleHeight;
        public float FootLength;
        public float HeelOffset;
        /// <summary>
        /// Reference proportions. AutoSize scales them by the ratio of a measured value to the
        /// matching default, and ResetSize stores them negated.
        /// </summary>
        internal const float DefaultTotalHeight = 1.9f;
        internal const float DefaultShoulderHeight = 1.6f;
        internal const float DefaultHipHeight = 0.97f;
        internal const float DefaultHipWidth = 0.18f;
        internal const float DefaultShoulderWidth = 0.4f;
        internal const float DefaultArmSpan = 1.9f;
        internal const float DefaultAnkleHeight = 0.09f;
        internal const float DefaultFootLength = 0.31f;
        internal const float DefaultHeelOffset = 0.08f;
        /// <summary>
        /// Starts in the "all defaults" state, with every dimension set to its default negated and
        /// the colour set to mid grey.
        /// </summary>
        public BodyModel()
        {
            name = string.Empty;
            color = new byte[3] {0x80, 0x80, 0x80 };

            TotalHeight = -DefaultTotalHeight;
            ShoulderHeight = -DefaultShoulderHeight;
            HipHeight = -DefaultHipHeight;
            HipWidth = -DefaultHipWidth;
            ShoulderWidth = -DefaultShoulderWidth;
            ArmSpan = -DefaultArmSpan;
            AnkleHeight = -DefaultAnkleHeight;
            FootLength = -DefaultFootLength;
            HeelOffset = -DefaultHeelOffset;
        }
        
        public Color _Color
        {
            get
            {
                // A shorter array reads as black rather than throwing.
                if(color.Length<3)
                {
                    return Color.black;
                }

                return new Color((float)color[0] / 255.0f, (float)color[1] / 255.0f, (float)color[2] / 255.0f);
            }
            set
            {
                if(color==null || color.Length<3)
                {
                    color = new byte[3];
                }
                color[0] = (byte)(value.r *0xff);
                color[1] = (byte)(value.g * 0xff);
                color[2] = (byte)(value.b * 0xff);
            }
        }

        /// <summary>
        /// Replaces any previous uuid. Clone and CopyFrom do not copy uuid, so a clone has none
        /// until this is called.
        /// </summary>
        public void GenerateNewUUID()
        {
            uuid = Guid.NewGuid().ToString();
            Debug.LogWarning(name + " Generating uuid " + uuid);
        }

        public static BodyModel Default()
        {
            return new BodyModel();
        }

        /// <summary>
        /// An enum value not listed in the switch is ignored and changes nothing.
        /// </summary>
        public void setDimension(Dimension dimension, float value)
        {
            switch(dimension)
            {
                case Dimension.TotalHeight:
                    this.TotalHeight=value;
                    break;
                case Dimension.ShoulderHeight:
                    this.ShoulderHeight=value;
                    break;
                case Dimension.HipHeight:
                    this.HipHeight=value;
                    break;
                case Dimension.AnkleHeight:
                    this.AnkleHeight=value;
                    break;
                case Dimension.ArmSpan:
                    this.ArmSpan=value;
                    break;
                case Dimension.HipWidth:
                    this.HipWidth=value;
                    break;
                case Dimension.FootLength:
                    this.FootLength=value;
                    break;
                case Dimension.ShoulderWidth:
                    this.ShoulderWidth=value;
                    break;
                case Dimension.HeelOffset:
                    this.HeelOffset=value;
                    break;
            }
        }

        /// <summary>
        /// Unlisted enum values return 0.
        /// </summary>
        public float getDimension(Dimension dimension)
        {
            switch(dimension)
            {
                case Dimension.TotalHeight:
                    return TotalHeight;
                case Dimension.ShoulderHeight:
                    return ShoulderHeight;
                case Dimension.HipHeight:
                    return HipHeight;
                case Dimension.AnkleHeight:
                    return AnkleHeight;
                case Dimension.ArmSpan:
                    return ArmSpan;
                case Dimension.HipWidth:
                    return HipWidth;
                case Dimension.FootLength:
                    return FootLength;
                case Dimension.ShoulderWidth:
                    return ShoulderWidth;
                case Dimension.HeelOffset:
                    return HeelOffset;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Scales the three vertical heights by the same factor as TotalHeight. With all set, it
        /// also scales the spans, widths and foot sizes. Example: TotalHeight 1.9 set to 1.71 gives
        /// factor 0.9, so ShoulderHeight 1.6 becomes 1.44. If TotalHeight is negative the factor is
        /// negative and flips the sign of every scaled value, so -1.6 becomes about +1.516 for a
        /// new height of 1.8. A TotalHeight of zero makes the factor infinite or NaN.
        /// </summary>
        public void setHeight(float newheight, bool all = false)
        {
            float factor = newheight / TotalHeight;

            this.TotalHeight = newheight;

            this.ShoulderHeight *= factor;
            this.HipHeight *= factor;
            this.AnkleHeight *= factor;

            if (all)
            {
                this.ArmSpan *= factor;
                this.ShoulderWidth *= factor;
                this.HipWidth *= factor;
                this.FootLength *= factor;
                this.HeelOffset *= factor;
            }
        }
        /// <summary>
        /// Same proportional scaling as setHeight, limited to ShoulderWidth. A negative ArmSpan
        /// flips ShoulderWidth's sign.
        /// </summary>
        public void setSpan(float newspan)
        {
            float factor = newspan / ArmSpan;
            this.ArmSpan = newspan;
            this.ShoulderWidth *= factor;
        }

        internal float Abs(float f)
        {
            return Mathf.Abs(f);
        }
        /// <summary>
        /// Builds a Body from the absolute dimensions. Each group's ratios sum to 1
        /// (0.414+0.433+0.153, 0.391+0.352+0.257, 0.517+0.483), so the setter can add segments back
        /// up. With the defaults: neck+head = 1.9-1.6 = 0.3, head = min(0.21, 0.2375) = 0.21, neck
        /// = 0.09; torso span 0.63 gives 0.26082, 0.27279 and 0.09639; arm = (1.9-0.4)/2 = 0.75;
        /// leg = 0.97-0.09 = 0.88.
        /// </summary>
        public Body body
        {
            get
            {
                Body b = new Body();

                float bodyHeight = (Abs(TotalHeight) - Abs(ShoulderHeight));

                float unit = Abs(TotalHeight) / 8.64f;

                b._head = Mathf.Min(bodyHeight * 0.70f, Abs(TotalHeight) / 8f);

                b._neck = bodyHeight - b._head;

                b._middle_back = (Abs(ShoulderHeight) - Abs(HipHeight))  * 0.414f;

                b._low_back = (Abs(ShoulderHeight) - Abs(HipHeight)) * 0.433f;

                b._hip = (Abs(ShoulderHeight) - Abs(HipHeight)) * 0.153f;

                b._shoulder_blade = Abs(ShoulderWidth) * 0.5f;

                float Arm = (Abs(ArmSpan) - Abs(ShoulderWidth))/2f;

                b._upper_arm = Arm * 0.391f;

                b._forearm = Arm * 0.352f;

                b._hand = Arm * 0.257f;

                float Leg = Abs(HipHeight) - Abs(AnkleHeight);

                b._thigh = Leg * 0.517f;

                b._leg = Leg * 0.483f;

                b._foot_height = Abs(AnkleHeight);

                b._foot_length = Abs(FootLength);

                b._foot_heel_offset = Abs(HeelOffset);

                b._foot_width = Abs(FootLength) * 0.25f;

                b._hip_width = Abs(HipWidth);

                b.name = new byte[32];
                // The ASCII name goes in from byte 0. Any bytes past 28 are overwritten by the
                // colour below, and a name over 32 bytes makes BlockCopy throw.
                Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(name), 0, b.name, 0, System.Text.Encoding.ASCII.GetBytes(name).Length);
                    // A colour array shorter than three bytes is replaced with zeros, so the
                    // profile is sent as black.
                    if(color.Length<3)
                    {

                    color = new byte[3];
                }
                b.name[29] = color[0];
                b.name[30] = color[1];
                b.name[31] = color[2];
                return b;
            }
            // Rebuilds the dimensions by summing segments, which reverses the getter: with the
            // default segments HipHeight = 0.09+0.88 = 0.97 and ArmSpan = (0.2+0.75)*2 = 1.9.
            // Every result is positive, so the default sign marking is lost. Foot width is not
            // read back, because the getter derives it from FootLength.
            set
            {
                name = value.ProfileName;

                // The colour is only taken from a full 32-byte name array. Otherwise the previous
                // colour stays.
                if (value.name.Length == 32)
                {
                    color = new byte[3];
                    color[0] = value.name[29];
                    color[1] = value.name[30];
                    color[2] = value.name[31];
                }

                HipHeight = value._foot_height + value._leg + value._thigh;

                ShoulderHeight = HipHeight + value._hip + value._low_back + value._middle_back;

                TotalHeight = ShoulderHeight + value._neck + value._head;

                HipWidth = value._hip_width;

                ShoulderWidth = value._shoulder_blade*2f;

                ArmSpan = (value._shoulder_blade + value._upper_arm + value._forearm + value._hand) * 2f;

                AnkleHeight = value._foot_height;

                FootLength = value._foot_length;

                HeelOffset = value._foot_heel_offset;

             }
        }

        /// <summary>
        /// Restores the constructor's negated defaults. Name, colour and uuid are kept.
        /// </summary>
        public void ResetSize()
        {
            TotalHeight = -DefaultTotalHeight;
            ShoulderHeight = -DefaultShoulderHeight;
            HipHeight = -DefaultHipHeight;
            HipWidth = -DefaultHipWidth;
            ShoulderWidth = -DefaultShoulderWidth;
            ArmSpan = -DefaultArmSpan;
            AnkleHeight = -DefaultAnkleHeight;
            FootLength = -DefaultFootLength;
            HeelOffset = -DefaultHeelOffset;
        }

        /// <summary>
        /// Returns |Active| / |Relatable| * |Default|, always non-negative. Callers negate it to
        /// mark the result as derived.
        /// </summary>
        internal float relate(float ActiveValue,float RelatableValue,float DefaultValue) {
          return  Mathf.Abs(Mathf.Abs(ActiveValue) / Mathf.Abs(RelatableValue) * Mathf.Abs(DefaultValue));
        }

        /// <summary>
        /// Without a positive TotalHeight, nothing can be scaled, so every dimension is reset.
        /// Otherwise each non-positive dimension is derived from TotalHeight, or from a dimension
        /// derived earlier. The order matters: ShoulderWidth uses ArmSpan, and AnkleHeight and
        /// HeelOffset use FootLength, so those must be filled first.
        /// </summary>
        public void AutoSize()
        {
            if(TotalHeight <= 0)
            {
                this.ResetSize();
                return;
            }

            if (ShoulderHeight <= 0)
            {
                // Example: for TotalHeight 1.8 this gives -(1.8/1.9*1.6), about -1.516.
                ShoulderHeight = -relate(TotalHeight, DefaultTotalHeight, DefaultShoulderHeight);
            }

            if (HipHeight <= 0)
            {
                HipHeight = -relate(TotalHeight, DefaultTotalHeight, DefaultHipHeight);
            }
            if (HipWidth <= 0)
            {
                HipWidth = -relate(TotalHeight, DefaultTotalHeight, DefaultHipWidth);
            }
            if (ArmSpan <= 0)
            {
                // Works out to |TotalHeight|, so ArmSpan becomes -TotalHeight (for example, -1.8).
                ArmSpan = -relate(DefaultTotalHeight, DefaultTotalHeight, TotalHeight);
            }
            if (ShoulderWidth <= 0)
            {
                // Uses |ArmSpan|, so it also works when ArmSpan was just set to a negative value.
                // With ArmSpan -1.8 this gives about -0.379.
                ShoulderWidth = -relate(ArmSpan, DefaultArmSpan, DefaultShoulderWidth);
            }
            if (FootLength <= 0)
            {
                FootLength = -relate(TotalHeight, DefaultTotalHeight, DefaultFootLength);
            }
            if (AnkleHeight <= 0)
            {
                AnkleHeight = -relate(FootLength, DefaultFootLength, DefaultAnkleHeight);
            }
            if (HeelOffset <= 0)
            {
                HeelOffset = -relate(FootLength, DefaultFootLength, DefaultHeelOffset);
            }
        }

        /// <summary>
        /// Copies only when something differs and reports whether anything changed. A null other
        /// counts as not different, so nothing is copied. uuid and absolutePath are left unchanged.
        /// </summary>
        public bool CopyFrom(BodyModel other)
        {
            if(IsDifferentFrom(other))
            {
                name = other.name;
                _Color = other._Color;
                TotalHeight = other.TotalHeight;
                HipHeight = other.HipHeight;
                ShoulderHeight = other.ShoulderHeight;
                HipWidth = other.HipWidth;
                ShoulderWidth = other.ShoulderWidth;
                ArmSpan = other.ArmSpan;
                AnkleHeight = other.AnkleHeight;
                FootLength = other.FootLength;
                HeelOffset = other.HeelOffset;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares floats exactly, so even a rounding-level difference counts as a change.
        /// other.color must hold at least three bytes.
        /// </summary>
        public bool IsDifferentFrom(BodyModel other)
        {
            if(other==null)
            {
                return false;
            }
            return name != other.name ||
                TotalHeight != other.TotalHeight ||
                HipHeight != other.HipHeight ||
                ShoulderHeight != other.ShoulderHeight ||
                HipWidth != other.HipWidth ||
                ShoulderWidth != other.ShoulderWidth ||
                ArmSpan != other.ArmSpan ||
                AnkleHeight != other.AnkleHeight ||
                FootLength != other.FootLength ||
                HeelOffset != other.HeelOffset ||
                color[0] != other.color[0] ||
                color[1] != other.color[1] ||
                color[2] != other.color[2];
        }

        /// <summary>
        /// Builds on a default instance, so uuid and absolutePath stay unset. The colour goes
        /// through _Color, which makes a new three-byte array rather than sharing this one.
        /// </summary>
        public BodyModel Clone()
        {
            var body = new BodyModel();
            body.name = name;
            body.TotalHeight = TotalHeight;
            body.ShoulderHeight = ShoulderHeight;
            body.HipHeight = HipHeight;
            body.HipWidth = HipWidth;
            body.ShoulderWidth = ShoulderWidth;
            body.ArmSpan = ArmSpan;
            body.AnkleHeight = AnkleHeight;
            body.FootLength = FootLength;
            body.HeelOffset = HeelOffset;
            body._Color = _Color;
            return body;
        }

        /// <summary>
        /// Null until GenerateNewUUID has run or uuid is assigned.
        /// </summary>
        public string AsValue()
        {
            return uuid;
        }
    }

    public struct CommandAck
    {
        public byte cmd;
        /// <summary>
        /// Reads only byte 2 as the acknowledged command, so data needs at least three bytes.
        /// </summary>
        public static CommandAck Parse(byte[] data)
        {
            var ack= new CommandAck();
            ack.cmd=data[2];
            return ack;
        }
    }

    /// <summary>
    /// Wire layout: four header bytes, then the rotation as w, x, y, z and the position as x, y, z,
    /// all floats, for 32 bytes in total.
    /// </summary>
    public struct SmartsuitTransform
    {
        byte header1;
        byte header2;
        byte header3;
        byte header4;
        float qW;
        float qX;
        float qY;
        float qZ;
        float pX;
        float pY;
        float pZ;

        /// <summary>
        /// Marshals the fields in declaration order into a new byte array and frees the unmanaged
        /// buffer before returning.
        /// </summary>
        internal byte[] ByteArray()
        {
            int rawsize = Marshal.SizeOf(this);
            byte[] rawdata = new byte[rawsize];
            IntPtr handle = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(this, handle, true);
            Marshal.Copy(handle, rawdata, 0, rawsize);
            Marshal.FreeHGlobal(handle);
            return rawdata;
        }

        /// <summary>
        /// Stores w first to match the wire order. The Rotation getter passes the fields back in
        /// Unity's x, y, z, w constructor order.
        /// </summary>
        internal void SetRotation(Quaternion quat)
        {
            qW = quat.w;
            qX = quat.x;
            qY = quat.y;
            qZ = quat.z;
        }

        internal void SetPosition(Vector3 pos)
        {
            pX = pos.x;
            pY = pos.y;
            pZ = pos.z;
        }

        /// <summary>
        /// Fills all four header bytes with the byte that SuitCommandTool.Byte returns for msg.
        /// </summary>
        internal void SetHeader(SmartsuitCommandMSG msg)
        {
            byte h = SuitCommandTool.Byte(msg);
            header1 = h;
            header2 = h;
            header3 = h;
            header4 = h;
        }

        public Quaternion Rotation
        {
            get
            {
                return new Quaternion(qX, qY, qZ, qW);
            }
        }
        public Vector3 Position
        {
            get
            {
                return new Vector3(pX, pY, pZ);
            }
        }

        /// <summary>
        /// Parse ignores the header bytes, so the returned transform has zero headers whatever the
        /// message carried.
        /// </summary>
        internal static SmartsuitTransform Parse(byte[] data)
        {
            var TransformMessage = new SmartsuitTransform();
            int i = 4;
            // A valid message is exactly 32 bytes: 4 header bytes and 7 floats. Any other length
            // is logged and returns a default transform with a zero quaternion, as ByteArray
            // writes 32 bytes.
            if (data.Length == 32)
            {
                TransformMessage.qW = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.qX = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.qY = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.qZ = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.pX = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.pY = BitConverter.ToSingle(data, i); i += 4;
                TransformMessage.pZ = BitConverter.ToSingle(data, i);
            }
            else
            {
                Debug.LogError("TransformMessage bad Length");
            }
            return TransformMessage;
        }
    }

    /// <summary>
    /// Wire layout: four header bytes, then five floats (latitude, longitude, two magnetic field
    /// components, gravity), for 24 bytes in total.
    /// </summary>
    public struct SmartsuitGeoInfo
    {
        internal byte header1;
        internal byte header2;
        internal byte header3;
        internal byte header4;

        public float latitude;
        public float longitude;
        public float earthMagFieldX;
        public float earthMagFieldZ;
        public float gravity;

        internal byte[] ByteArray()
        {
            int rawsize = Marshal.SizeOf(this);
            byte[] rawdata = new byte[rawsize];
            IntPtr handle = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(this, handle, true);
            Marshal.Copy(handle, rawdata, 0, rawsize);
            Marshal.FreeHGlobal(handle);
            return rawdata;
        }
        
        /// <summary>
        /// Fills all four header bytes with the byte that SuitCommandTool.Byte returns for msg, as
        /// in SmartsuitTransform.
        /// </summary>
        internal void SetHeader(SmartsuitCommandMSG msg)
        {
            byte h = SuitCommandTool.Byte(msg);
            header1 = h;
            header2 = h;
            header3 = h;
            header4 = h;
        }

        /// <summary>
        /// Skips the header and reads the five floats in wire order. It does not check the length,
        /// so data shorter than 24 bytes makes BitConverter throw.
        /// </summary>
        internal static SmartsuitGeoInfo Parse(byte[] data)
        {
            var GeoInfo = new SmartsuitGeoInfo();
            int i = 4;
           
            GeoInfo.latitude = BitConverter.ToSingle(data, i); i += 4;
            GeoInfo.longitude = BitConverter.ToSingle(data, i); i += 4;
            GeoInfo.earthMagFieldX = BitConverter.ToSingle(data, i); i += 4;
            GeoInfo.earthMagFieldZ = BitConverter.ToSingle(data, i); i += 4;
            GeoInfo.gravity = BitConverter.ToSingle(data, i); i += 4;
            
            return GeoInfo;
        }

        public override string ToString()
        {
            // Values are formatted with the current culture's default float formatting.
            return "Lat: " + latitude + ", Lon:" + longitude + ", MagX:" + earthMagFieldX + ", MagZ:" + earthMagFieldZ + ", Grav:" + gravity;
        }
    }
}
