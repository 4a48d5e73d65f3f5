/*
 * Turns a rotation vector and a translation into a Unity position and rotation. matrix4x4 builds
 * the rotation from the vector's axis and angle with Rodrigues' formula. The transform overloads
 * rotate Tvec with it, divide it by a scale, build a look rotation from the rotated -Z and +Y
 * axes, and turn both results -90 degrees about X.
 */
using UnityEngine;

public class rodrigues {

    /// <summary>
    /// The 3x3 identity, laid out row by row.
    /// </summary>
    static float[] I = new float[9] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

    public static Matrix4x4 matrix4x4(Vector3 Rvec, Vector3 Tvec)
    {
        int i;
        Matrix4x4 output = Matrix4x4.identity;

        float X = Rvec.x;
        float Y = Rvec.y;
        float Z = Rvec.z;

        // The vector's length is the rotation angle in radians; a zero vector leaves the identity
        // matrix.
        float theta = Mathf.Sqrt(X * X + Y * Y + Z * Z);
        if (theta > double.Epsilon)
        {
            float cost = Mathf.Cos(theta);
            float sint = Mathf.Sin(theta);
            float _oct = 1 - cost;
            float r_theta = theta == 0 ? 0 : 1 / theta;

            // Scales to the unit rotation axis k.
            X *= r_theta; Y *= r_theta; Z *= r_theta;

            float[] c_matrix = new float[9] { X * X, X * Y, X * Z, X * Y, Y * Y, Y * Z, X * Z, Y * Z, Z * Z };
            float[] s_matrix = new float[9] { 0, -Z, Y, Z, 0, -X, -Y, X, 0 };
            float[] matrix = new float[9];
            for (i = 0; i < 9; i++)
            {
                // Computes cos θ·I + (1 − cos θ)·k kᵀ + sin θ·[k]×. For example, Rvec (0, 0, π/2)
                // gives a 90 degree turn about Z.
                matrix[i] = cost * I[i] + _oct * c_matrix[i] + sint * s_matrix[i];
            }
            // Each three-element row of the array fills one matrix column, and Tvec fills the
            // bottom row. MultiplyVector reads only the upper 3x3 block, so the values placed in
            // that bottom row do not reach the callers' results.
            output.SetColumn(0, new Vector4(matrix[0], matrix[1], matrix[2], Tvec[0]));
            output.SetColumn(1, new Vector4(matrix[3], matrix[4], matrix[5], Tvec[1]));
            output.SetColumn(2, new Vector4(matrix[6], matrix[7], matrix[8], Tvec[2]));
            output.SetColumn(3, new Vector4(0, 0, 0, 1));
        }
        return output;
    }

    public static void transform(out Vector3 Position, out Quaternion Rotation, Vector3 Rvec, Vector3 Tvec,
                                     float scale = 1000.0f)
    {
        Matrix4x4 mat = matrix4x4(Rvec, Tvec);
        Vector3 fwd = mat.MultiplyVector(Tvec);
        // With the default scale of 1000, a component of 1500 becomes 1.5.
        fwd /= scale;
        Vector3 z = mat.MultiplyVector(new Vector3(0, 0, -1));

        Vector3 y = mat.MultiplyVector(new Vector3(0, 1, 0));

        Quaternion cameraROT = Quaternion.Euler(-90, 0, 0);

        // LookRotation makes the rotated -Z the forward axis and the rotated +Y the up hint.
        Quaternion rot = cameraROT * Quaternion.LookRotation(z, y);

        Position = cameraROT * fwd;
        Rotation = rot;
    }

    /// <summary>
    /// The same computation with the scale fixed at 1000, written straight onto a Transform's world
    /// position and rotation.
    /// </summary>
    public static void transform(Transform trans, Vector3 Rvec, Vector3 Tvec)
    {
        Matrix4x4 mat = matrix4x4(Rvec, Tvec);
        Vector3 fwd = mat.MultiplyVector(Tvec);

        const float scale = 1000f;

        fwd /= scale;

        Vector3 z = mat.MultiplyVector(new Vector3(0, 0, -1));
        Vector3 y = mat.MultiplyVector(new Vector3(0, 1, 0));

        Quaternion cameraROT = Quaternion.Euler(-90, 0, 0);
        Quaternion rot = cameraROT * Quaternion.LookRotation(z, y);

        trans.position = cameraROT * fwd;
        trans.rotation = rot;
    }
}
