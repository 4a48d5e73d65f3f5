using System;
using UnityEngine;

public class saltocode : MonoBehaviour
{
    [NonSerialized]
    JalvorixSuit suit;
    /// <summary>
    /// When true, Update leaves the rotation alone and DrawFloat3d rotates each drawn vector by
    /// this object's rotation.
    /// </summary>
    public bool bodyspace = false;

    /// <summary>
    /// Set in Start. While it is null, DrawFloat3d draws nothing and old_calculate_pose ignores
    /// test.
    /// </summary>
    public static saltocode I = null;
    public string suitID = "TELRIDEX3";
    public string sensor = "MCU216";
    /// <summary>
    /// When set, old_calculate_pose replaces its tilt quaternion with myFromTo from the raw
    /// acceleration to Vector3.forward.
    /// </summary>
    public bool test = false;


    void Start()
    {
        I = this;
    }

    void Update()
    {
        Quaternion rotation;
        if (suit.TryGetRotation(sensor, 0, out rotation))
        {
            Vector3 muvector = suit.getVector(sensor, JalvorixSuit.rawVector.Mag);
            Vector3 aucc = suit.getVector(sensor, JalvorixSuit.rawVector.Accel);
            Quaternion pose = calculatePose(aucc, muvector);
            if (bodyspace==false)
                transform.rotation = NED2Unity(pose);
        }
    }

    public static Quaternion calculatePose(Vector3 uacc, Vector3 umag)
    {
        // Only the acceleration is negated, so calculate_pose treats the opposite of the measured
        // acceleration as its z axis.
        float_3d_vector acc = Vectortofloat3d(-uacc);
        float_3d_vector mag = Vectortofloat3d(umag);
        return float4dtoQuat(calculate_pose(ref acc, ref mag));
    }

    /// <summary>
    /// Maps (x, y, z) to (-x, -z, y), so (1, 2, 3) becomes (-1, -3, 2).
    /// </summary>
    static Vector3 NED2Unity(Vector3 vector)
    {
        return new Vector3(-vector.x, -vector.z, vector.y);
    }
    /// <summary>
    /// Rotates the up and back axes by the input and remaps both. It then builds a rotation whose
    /// forward is the remapped up and whose up is the remapped back.
    /// </summary>
    static Quaternion NED2Unity(Quaternion rotation)
    {
        return Quaternion.LookRotation(NED2Unity(rotation * Vector3.up), NED2Unity(rotation * Vector3.back));
    }
    static Quaternion float4dtoQuat(float_4d_vector v)
    {
        return new Quaternion(v.x, v.y, v.z, v.w);
    }
    static Vector3 float3dtoVector(float_3d_vector v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
    static float_3d_vector Vectortofloat3d(Vector3 v)
    {
        return new float_3d_vector() { x = v.x, y = v.y, z = v.z };
    }
    static void DrawFloat3d(float_3d_vector v, Color color)
    {
        if (!I)
            return;
        Vector3 w = float3dtoVector(v);
        if (I.bodyspace)
            Debug.DrawRay(I.transform.position, I.transform.rotation * w, color);
        else
        {
            Debug.DrawRay(I.transform.position, w, color);
            Debug.DrawRay(I.transform.position + w.normalized, Vector3.up * .05f, color);
        }
    }
    private struct float_3d_vector
    {
        public float x, y, z;
    };
    private struct float_4d_vector
    {
        /// <summary>
        /// Field order is w, x, y, z. from3d sets w to 0, turning a 3D vector into a pure
        /// quaternion that estimate_rotation can rotate.
        /// </summary>
        public float w, x, y, z;
    };
    private static float_4d_vector from3d(float_3d_vector v)
    {
        return new float_4d_vector()
        {
            x = v.x,
            y = v.y,
            z = v.z,
            w = 0
        };
    }
    private static float_3d_vector from4d(float_4d_vector v)
    {
        return new float_3d_vector()
        {
            x = v.x,
            y = v.y,
            z = v.z
        };
    }
    private static float_4d_vector fromquat(Quaternion q)
    {
        return new float_4d_vector()
        {
            x = q.x,
            y = q.y,
            z = q.z,
            w = q.w
        };
    }
    Quaternion qfrom4d(float_4d_vector v)
    {
        return new Quaternion(v.x, v.y, v.z, v.w);
    }

    /// <summary>
    /// Builds the same gravity and field frame as calculate_pose and draws each axis and rotated
    /// vector in its own color through DrawFloat3d. It returns the tilt quaternion qAcc.
    /// </summary>
    static float_4d_vector old_calculate_pose(ref float_3d_vector acc, ref float_3d_vector mag)
    {
        float_4d_vector qAcc = new float_4d_vector(), q_feedback = new float_4d_vector(), qMag = new float_4d_vector(), calib = new float_4d_vector();
        float_3d_vector zAcc, yMag, xMag;


        zAcc.x = acc.x;
        zAcc.y = acc.y;
        zAcc.z = acc.z;
        normalize_3d(ref zAcc);
        DrawFloat3d(zAcc, Color.red);

        float_3d_vector mag_temp;

        mag_temp.x = mag.x;
        mag_temp.y = mag.y;
        mag_temp.z = mag.z;

        normalize_3d(ref mag_temp);
        DrawFloat3d(mag_temp, Color.magenta);

        xMag.x = -zAcc.z * mag_temp.y + zAcc.y * mag_temp.z;
        xMag.y = zAcc.z * mag_temp.x - zAcc.x * mag_temp.z;
        xMag.z = -zAcc.y * mag_temp.x + zAcc.x * mag_temp.y;

        normalize_3d(ref xMag);
        DrawFloat3d(xMag, Color.cyan);

        yMag.x = -xMag.z * zAcc.y + xMag.y * zAcc.z;
        yMag.y = xMag.z * zAcc.x - xMag.x * zAcc.z;
        yMag.z = -xMag.y * zAcc.x + xMag.x * zAcc.y;

        normalize_3d(ref yMag);

        DrawFloat3d(yMag, Color.yellow);

        qAcc.w = Mathf.Sqrt((0.5f * (zAcc.z + 1f)));
        qAcc.x = zAcc.y * Mathf.Sqrt(0.5f * (1 - zAcc.z));
        qAcc.y = -zAcc.x * Mathf.Sqrt(0.5f * (1 - zAcc.z));
        qAcc.z = 0;
        normalize_4d(ref qAcc);
        if (I && I.test)
        {
            qAcc = fromquat( myFromTo(float3dtoVector(acc), Vector3.forward));
        }
        q_feedback.w = 0;
        q_feedback.x = yMag.x;
        q_feedback.y = yMag.y;
        q_feedback.z = yMag.z;
        float_4d_vector qi = from3d(acc);
        estimate_rotation(ref qAcc, ref qi);
        DrawFloat3d(from4d(qi), Color.blue);

        qMag.w = qAcc.w;
        qMag.x = qAcc.x;
        qMag.y = qAcc.y;
        qMag.z = qAcc.z;
        estimate_rotation(ref qMag, ref q_feedback);
        DrawFloat3d(from4d(q_feedback), Color.green);

        calib.w = Mathf.Sqrt((0.5f * (q_feedback.x + 1f)));
        calib.x = 0;
        calib.y = q_feedback.z * Mathf.Sqrt(0.5f * (1 - q_feedback.x));
        calib.z = -q_feedback.y * Mathf.Sqrt(0.5f * (1 - q_feedback.x));
        normalize_4d(ref calib);
        float_4d_vector q = new float_4d_vector();
        multiplication_4d_with_4d(ref calib, ref qAcc, ref q);
        return qAcc;
    }
    static float_4d_vector calculate_pose(ref float_3d_vector acc, ref float_3d_vector mag)
    {
        float_4d_vector q_acc = new float_4d_vector(), q_calib = new float_4d_vector() ;
        float_3d_vector y_mag, x_mag, z_acc, mag_temp = new float_3d_vector();
        float magnitude = 0.0f;
        float k;

        z_acc.x = acc.x;
        z_acc.y = acc.y;
        z_acc.z = acc.z;
        normalize_3d(ref z_acc);

        mag_temp.x = mag.x;
        mag_temp.y = mag.y;
        mag_temp.z = mag.z;
        normalize_3d(ref mag_temp);

        // x_mag is z_acc cross the field, and y_mag is x_mag cross z_acc. After normalizing, x_mag
        // is perpendicular to both, and y_mag is the field's direction with its z_acc component
        // removed. A field parallel to z_acc gives a zero cross product, which normalize_3d leaves
        // zero.
        x_mag.x = -z_acc.z * mag_temp.y + z_acc.y * mag_temp.z;
        x_mag.y = z_acc.z * mag_temp.x - z_acc.x * mag_temp.z;
        x_mag.z = -z_acc.y * mag_temp.x + z_acc.x * mag_temp.y;
        normalize_3d(ref x_mag);

        y_mag.x = -x_mag.z * z_acc.y + x_mag.y * z_acc.z;
        y_mag.y = x_mag.z * z_acc.x - x_mag.x * z_acc.z;
        y_mag.z = -x_mag.y * z_acc.x + x_mag.x * z_acc.y;
        normalize_3d(ref y_mag);

        // q_acc rotates the unit z axis onto z_acc. Each branch divides by a magnitude of at least
        // 1: z + 1 when z is non-negative, 1 - z otherwise. For example, z_acc = (1, 0, 0) gives w
        // = y = 1/√2, a 90° turn about y, and z_acc = (0, 0, -1) gives x = 1, a 180° turn about x.
        if (z_acc.z >= 0.0f)
        {
            magnitude = z_acc.z + 1.0f;
            q_acc.w = Mathf.Sqrt((magnitude / 2.0f));
            q_acc.x = (-z_acc.y) / Mathf.Sqrt(2.0f * magnitude);
            q_acc.y = (z_acc.x) / Mathf.Sqrt(2.0f * magnitude);
            q_acc.z = 0.0f;
        }
        else
        {
            magnitude = 1.0f - z_acc.z;
            q_acc.w = (-z_acc.y) / Mathf.Sqrt(2.0f * magnitude);
            q_acc.x = Mathf.Sqrt((magnitude / 2.0f));
            q_acc.y = 0.0f;
            q_acc.z = z_acc.x / Mathf.Sqrt(2.0f * magnitude);
        }

        normalize_4d(ref q_acc);


        float_4d_vector p_y_mag = new float_4d_vector(), q_acc_conj = new float_4d_vector(), q_rotational_acc_element = new float_4d_vector();

        p_y_mag.w = 0.0f;
        p_y_mag.x = y_mag.x;
        p_y_mag.y = y_mag.y;
        p_y_mag.z = y_mag.z;

        q_acc_conj.w = q_acc.w;
        q_acc_conj.x = -q_acc.x;
        q_acc_conj.y = -q_acc.y;
        q_acc_conj.z = -q_acc.z;

        // Rotating by the conjugate brings y_mag into the frame where z_acc is the z axis. Its z
        // part is near zero there, so k is its squared length in the x-y plane.
        estimate_rotation(ref q_acc_conj, ref p_y_mag);

        k = p_y_mag.x * p_y_mag.x + p_y_mag.y * p_y_mag.y;

        // This is a turn about z by the angle φ of p_y_mag from the x axis, with w = cos(φ/2) and
        // z = sin(φ/2). The else form serves negative x, where k + x√k nears zero. For example,
        // (0, 1, 0) gives w = z = 1/√2, and (-1, 0, 0) gives w = 0, z = 1.
        if (p_y_mag.x >= 0.0f)
        {
            magnitude = Mathf.Sqrt(k + p_y_mag.x * Mathf.Sqrt(k));
            q_rotational_acc_element.w = (magnitude) / Mathf.Sqrt(2.0f * k);
            q_rotational_acc_element.x = 0.0f;
            q_rotational_acc_element.y = 0.0f;
            q_rotational_acc_element.z = p_y_mag.y / (Mathf.Sqrt(2.0f) * magnitude);
        }
        else
        {
            magnitude = Mathf.Sqrt(k - p_y_mag.x * Mathf.Sqrt(k));
            q_rotational_acc_element.w = (p_y_mag.y) / (Mathf.Sqrt(2.0f) * magnitude);
            q_rotational_acc_element.x = 0.0f;
            q_rotational_acc_element.y = 0.0f;
            q_rotational_acc_element.z = magnitude / Mathf.Sqrt(2.0f * k);
        }

        normalize_4d(ref q_rotational_acc_element);

        // q_acc times this turn maps the reference x axis onto y_mag and z onto z_acc. Negating
        // the vector part conjugates that unit product, which inverts it, so the returned pose
        // carries sensor-frame vectors into the reference frame.
        multiplication_4d_with_4d(ref q_acc, ref q_rotational_acc_element, ref q_calib);

        q_calib.x = -q_calib.x;
        q_calib.y = -q_calib.y;
        q_calib.z = -q_calib.z;

        float_4d_vector v_mag = new float_4d_vector();

        v_mag.w = 0.0f;
        v_mag.x = mag.x;
        v_mag.y = mag.y;
        v_mag.z = mag.z;

        // The raw field is rotated into the reference frame by q_calib, then the constants hx and
        // hz are subtracted from its x and z. The method's result is q_calib.
        estimate_rotation(ref q_calib, ref v_mag);

        float_3d_vector calibrated_mag = new float_3d_vector();

        const float hx = 0.185f;
        const float hz = 0.44f;

        calibrated_mag.x = v_mag.x - hx;
        calibrated_mag.y = v_mag.y;
        calibrated_mag.z = v_mag.z - hz;

        return q_calib;
    }

    /// <summary>
    /// Computes q v q* for the vector part in expanded matrix form, with w scaled by the squared
    /// norm of q. A non-unit q scales the vector by that norm too. q_output holds the result so
    /// every term reads the unchanged input; for example, w = z = 1/√2 turns (1, 0, 0) into (0, 1,
    /// 0).
    /// </summary>
    static void estimate_rotation(ref float_4d_vector q_rotational_movement, ref float_4d_vector q_input)
    {
        float_4d_vector q_output = new float_4d_vector();

        q_output.w = q_input.w * (q_rotational_movement.w * q_rotational_movement.w +
                q_rotational_movement.x * q_rotational_movement.x +
                q_rotational_movement.y * q_rotational_movement.y +
                q_rotational_movement.z * q_rotational_movement.z);

        q_output.x = 2.0f * ( q_input.z * q_rotational_movement.w * q_rotational_movement.y +
                q_input.y * q_rotational_movement.x * q_rotational_movement.y -
                q_input.y * q_rotational_movement.w * q_rotational_movement.z +
                q_input.z * q_rotational_movement.x * q_rotational_movement.z) + q_input.x * (
                q_rotational_movement.w * q_rotational_movement.w +
                q_rotational_movement.x * q_rotational_movement.x -
                q_rotational_movement.y * q_rotational_movement.y -
                q_rotational_movement.z * q_rotational_movement.z);

        q_output.y = 2.0f * ( -q_input.z * q_rotational_movement.w * q_rotational_movement.x +
                q_input.x * q_rotational_movement.x * q_rotational_movement.y +
                q_input.x * q_rotational_movement.w * q_rotational_movement.z +
                q_input.z * q_rotational_movement.y * q_rotational_movement.z) + q_input.y * (
                q_rotational_movement.w * q_rotational_movement.w -
                q_rotational_movement.x * q_rotational_movement.x +
                q_rotational_movement.y * q_rotational_movement.y -
                q_rotational_movement.z * q_rotational_movement.z);

        q_output.z = 2.0f * ( q_input.y * q_rotational_movement.w * q_rotational_movement.x -
                q_input.x * q_rotational_movement.w * q_rotational_movement.y +
                q_input.x * q_rotational_movement.x * q_rotational_movement.z +
                q_input.y * q_rotational_movement.y * q_rotational_movement.z) + q_input.z * (
                q_rotational_movement.w * q_rotational_movement.w -
                q_rotational_movement.x * q_rotational_movement.x -
                q_rotational_movement.y * q_rotational_movement.y +
                q_rotational_movement.z * q_rotational_movement.z);

        q_input.w = q_output.w;
        q_input.x = q_output.x;
        q_input.y = q_output.y;
        q_input.z = q_output.z;
    }

    void estimate_rotation_unity(ref float_4d_vector q_rotational_movement, ref float_4d_vector q_input)
    {
        Quaternion q = qfrom4d(q_rotational_movement);
        Vector3 v = q * float3dtoVector(from4d(q_input));
        q_input.x = v.x;
        q_input.y = v.y;
        q_input.z = v.z;
        q_input.w = 0;
    }

    static void normalize_3d(ref float_3d_vector data)
    {
        float norm = Mathf.Sqrt((data.x * data.x + data.y * data.y + data.z * data.z));
        // Vectors shorter than float.Epsilon come back unchanged, so a zero input stays zero
        // instead of becoming NaN.
        if (norm < float.Epsilon)
        {
            return;
        }
        data.x = data.x / norm;
        data.y = data.y / norm;
        data.z = data.z / norm;
    }

    static void normalize_4d(ref float_4d_vector data)
    {
        float norm = Mathf.Sqrt((data.w * data.w + data.x * data.x + data.y * data.y + data.z * data.z));
        if (norm < float.Epsilon)
        {
            return;
        }
        data.w = data.w / norm;
        data.x = data.x / norm;
        data.y = data.y / norm;
        data.z = data.z / norm;
    }

    /// <summary>
    /// Hamilton product a times b; as rotations, b applies first. The result goes through temp, so
    /// result may be the same variable as a or b. For example, i times j gives k.
    /// </summary>
    static void multiplication_4d_with_4d(ref float_4d_vector a, ref float_4d_vector b, ref float_4d_vector result)
    {

        float_4d_vector temp = new float_4d_vector();
        temp.w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z;
        temp.x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y;
        temp.y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x;
        temp.z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w;

        result.w = temp.w;
        result.x = temp.x;
        result.y = temp.y;
        result.z = temp.z;
    }
    /// <summary>
    /// Builds the shortest rotation from v1 to v2 as the cross product plus a scalar of 1 + dot,
    /// normalized. For example, the x axis to the y axis gives a = (0, 0, 1), w = 1 and norm √2, a
    /// 90° turn about z.
    /// </summary>
    public static Quaternion myFromTo(Vector3 v1, Vector3 v2)
    {
        v1 = v1.normalized;
        v2 = v2.normalized;

        Vector3 a = Vector3.Cross(v1, v2);
        float w = 1 + Vector3.Dot(v1, v2);
        float norm = Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z + w * w);
        return new Quaternion(a.x / norm, a.y / norm, a.z / norm, w / norm);
    }
    /// <summary>
    /// Interpolates by angle between q1 and q2. h = 0 gives q1 and h = 1 gives q2, or -q2 when
    /// their dot product is negative; -q2 is the same rotation, reached by the shorter arc.
    /// </summary>
    public static Quaternion quatSlerp(Quaternion q1, Quaternion q2, float h)
    {
        float cosom = q1.w * q2.w + q1.x * q2.x + q1.y * q2.y + q1.z * q2.z;
        float scalefrom = 0;
        float scaleto = 0;

        float omega = 0, sinto = 0, sinsqom = 0, sinom = 0;
        Quaternion q = new Quaternion();
        // When |cosom| is at least 0.999995, the two are nearly the same rotation and sin(omega)
        // is near zero, so q1 is returned instead of dividing by it.
        if (Math.Abs(cosom) < 0.999995f)
        {
            omega = Mathf.Acos(Mathf.Abs(cosom));
            scalefrom = (1 - h) * omega;
            scaleto = h * omega;
            sinto = Mathf.Sin(scaleto);
            sinsqom = Mathf.Sin(scalefrom);
            sinom = Mathf.Sin(omega);
            if (cosom < 0)
            {
                q.w = (q1.w * sinsqom - q2.w * sinto) / sinom;
                q.x = (q1.x * sinsqom - q2.x * sinto) / sinom;
                q.y = (q1.y * sinsqom - q2.y * sinto) / sinom;
                q.z = (q1.z * sinsqom - q2.z * sinto) / sinom;
            }
            else
            {
                q.w = (q1.w * sinsqom + q2.w * sinto) / sinom;
                q.x = (q1.x * sinsqom + q2.x * sinto) / sinom;
                q.y = (q1.y * sinsqom + q2.y * sinto) / sinom;
                q.z = (q1.z * sinsqom + q2.z * sinto) / sinom;
            }
        }
        else
        {
            q.w = q1.w;
            q.x = q1.x;
            q.y = q1.y;
            q.z = q1.z;
        }

        return q;
    }
}
