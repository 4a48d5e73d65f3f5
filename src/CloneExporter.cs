/*
 * Builds an animated node hierarchy inside a native FBX library and writes it out as FBX or BVH.
 * The constructor creates a native animator handle that every later call passes back. Clone
 * declares the node tree once. AddKeys then walks the same tree for each sampled time to add
 * keyframes, ExportFBX or ExportBVH writes the file, and Destroy releases the handle, so Destroy
 * must come last. Positions, rotations and scales become double triples before they cross into the
 * library, with X mirrored and translations scaled by 100. A separate set of helpers converts a
 * quaternion to Euler angles for any of twelve axis sequences.
 */
using System.Collections.Generic;

using System.Runtime.InteropServices;

using UnityEngine;

using System.Text;

using System.IO;

using System;
using Jalvorix;

public class CloneExporter
{
  /// <summary>
  /// Target of the per-key text lines that are written when printToFile is set; the constructor
  /// overwrites this default.
  /// </summary>
  private string filename = "clone.clone";
  public CloneExporter(bool printToFile = false, string filename = "clone.clone")
  {
    // Native handle shared by every later call; it stays in use until Destroy.
    this.instance = CloneAnimator_New();
    this.printToFile = printToFile;
    this.filename = filename;
    if (printToFile) File.Create("clone.out");
  }

  /// <summary>
  /// Numbering starts at -1: Default is -1, Binary 0, ASCII 1, BinaryCompression 2. ExportFBX takes
  /// the format as a plain int.
  /// </summary>
  public enum FBXFileFormat
  {
    Default = -1,
    Binary,
    ASCII,
    BinaryCompression
  }

  /// <summary>
  /// Members take the values 0 to 4 in declaration order; ExportFBX receives the version as a
  /// string, not as this enum.
  /// </summary>
  public enum FBXFileVersion
  {
    FBX201100,
    FBX201200,
    FBX201300,
    FBX201400,
    FBX201600
  }

  #region FBX Library methods

  [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
  extern static System.IntPtr CloneAnimator_New();
  /// <summary>
  /// Declares nodeName under parentName with its rest transform; an empty parentName marks the
  /// root, which is what Clone passes for its first node.
  /// </summary>
  [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
  extern static void
  CloneAnimator_SetNode(System.IntPtr cl, StringBuilder parentName, StringBuilder nodeName,
  double[] translation, double[] rotation, double[] scale);
  /// <summary>
  /// The three apply flags choose which channels this key sets; the live-transform AddKeys sets
  /// translation only for the hip node and never sets scale.
  /// </summary>
  [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
  extern static void
  CloneAnimator_AddKey(System.IntPtr cl, StringBuilder nodeName, double time, double[] translation,
      double[] rotation, double[] scale, int interpolationType, bool applyTranslation, bool applyRotation,
                                            bool applyScale);

  [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
  extern static void
  CloneAnimator_Export(System.IntPtr cl, int fileFormat, StringBuilder filename, StringBuilder fileVersion, bool useUnroll, bool useKeyReducer, bool useResampler, int fps);

  /// <summary>
  /// Returns an int status that ExportBVH only logs; spf is passed through unchanged.
  /// </summary>
  [DllImport(libName, CallingConvention = CallingConvention.Cdecl)]
  extern static int
  CloneAnimator_ExportBVH(System.IntPtr cl , StringBuilder nodeName , double spf , StringBuilder filename);

  [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
  extern static void
  CloneAnimator_Destroy(System.IntPtr cl);

  [DllImport(libName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
  extern static int
    TestInt();

  /// <summary>
  /// True only when the library's test entry returns exactly 1; if the library is missing, the call
  /// throws instead of returning false.
  /// </summary>
  public static bool LibraryExists() {
    return TestInt() == 1;
  }

#endregion

  System.IntPtr instance;
  bool printToFile;
  const string libName = "FbxLibrary";

  /// <summary>
  /// Creates and frees a throwaway handle and returns true whenever neither native call throws, so
  /// a failure shows only as an exception.
  /// </summary>
  public static bool TestAnimatorClass() {
    System.IntPtr p = CloneAnimator_New();
    CloneAnimator_Destroy(p);
    return true;
  }
  #region Clone

  /// <summary>
  /// Declares obj and its descendants as native nodes, depth first, using the stored local
  /// rotation, translation and scale looked up by object name. The first call registers obj as the
  /// root; later calls register a child only when it is a bone or onlyBones is false. Objects in
  /// ignoreList are skipped along with their whole subtree. Every name must be present in each
  /// dictionary, or the lookup throws KeyNotFoundException, and two objects with one name share one
  /// entry.
  /// </summary>
  public void Clone(Transform obj , List<Transform> ignoreList, Dictionary<string, Quaternion> lcr, Dictionary<string, Vector3> lct, Dictionary<string, Vector3> lcs , Dictionary<string, bool> isBone , bool onlyBones, bool first = true)
  {
    if (ignoreList.Contains(obj))
      return;
    if (first)
    {
      CloneAnimator_SetNode(instance, new StringBuilder(""), new StringBuilder(obj.name), LclTranslation(lct[obj.name]), LclRotation(lcr[obj.name]), LclScale(lcs[obj.name]));
    }
    else if (isBone[obj.name] || !onlyBones) CloneAnimator_SetNode(instance, new StringBuilder(obj.parent.name), new StringBuilder(obj.name), LclTranslation(lct[obj.name]), LclRotation(lcr[obj.name]), LclScale(lcs[obj.name]));
    else return;
    // Children of skipped non-bones are not visited, as in AddKeys, so no node is declared under an
    // unset parent name.
    for (int i = 0; i < obj.childCount; i++)
    {
      Clone(obj.GetChild(i), ignoreList, lcr, lct, lcs ,isBone , onlyBones, false);
    }
  }
  #endregion

  #region Export

  public void ExportFBX(string filename, string fileVersion, bool useUnroll, bool useKeyReducer, bool useResampler, int fps, int fileFormat)
  {
    Debug.LogError("Exporting with file version: "+fileVersion);
    // The .fbx extension is appended here, and the remaining options go to the library unchanged.
    CloneAnimator_Export(instance, fileFormat, new StringBuilder(filename + ".fbx"), new StringBuilder(fileVersion), useUnroll, useKeyReducer, useResampler, fps);
  }

  public void ExportBVH(string filename,int filetype ,  string hipName, double spf)
  {
    Debug.Log("will use : "+filename +  ": "+filetype +": "+hipName);
    try {
      // Managed exceptions from this call, such as a missing library, are logged here instead of
      // propagating to the caller.
      int i = CloneAnimator_ExportBVH(instance , new StringBuilder(hipName) , spf , new StringBuilder(filename).Append(".bvh"));
      Debug.Log("bvh returned : "+i);

    }
    catch (Exception e) {
      Debug.LogError(e.Message);
    };
  }
  #endregion

  #region Type conversion

  /// <summary>
  /// Local translation of obj with every scale from its parent up to and including root multiplied
  /// in. Example: parent scale 2, root scale 0.5 and localPosition (0.1, 0, 0) give a product of 1
  /// and the result {-10, 0, 0}. obj must lie below root.
  /// </summary>
  double[] LclTranslation(Transform obj , Transform root , bool normalizeScale = true)
  {

    if (normalizeScale) {
      if (obj == root) return LclTranslation(obj.localPosition);
      // ? Go all the way up to the root and store the scales
      Vector3 acumulatedScale = Vector3.one;
      Transform current = obj;
      // The do-while always multiplies in at least one parent, which is why obj == root returns
      // early above.
      do {
        try {
          current = current.parent;
          acumulatedScale = new Vector3(acumulatedScale.x * current.localScale.x  , acumulatedScale.y *current.localScale.y , acumulatedScale.z * current.localScale.z);
        }
        catch (Exception e) {
            Debug.LogError(current.name +"\n"+e.Message+"\n"+e.StackTrace);
        };
      }
      while (current != root);

    return LclTranslation(new Vector3(acumulatedScale.x * obj.localPosition.x ,acumulatedScale.y * obj.localPosition.y ,acumulatedScale.z * obj.localPosition.z));
    }
    return LclTranslation(obj.localPosition);
  }

  /// <summary>
  /// Mirrors X and scales by 100, so (0.5, 1, -0.2) becomes {-50, 100, -20}.
  /// </summary>
  double[] LclTranslation(Vector3 pos)
  {
    return new double[] { -pos.x * 100d, pos.y * 100d, pos.z * 100d };
  }

  /// <summary>
  /// Adds one key at time for obj and its descendants from the stored pose dictionaries, with all
  /// three channels applied. Filtering matches Clone: ignored objects, and non-bones when onlyBones
  /// is set, are skipped together with their children, so keys only reach nodes that Clone
  /// declared.
  /// </summary>
  public void AddKeys(Transform obj , List<Transform> ignoreList, Dictionary<string, Quaternion> lcr, Dictionary<string, Vector3> lct, Dictionary<string, Vector3> lcs , Dictionary<string, bool> isBone , bool onlyBones, float time, int interpolationType, bool first = true)
  {

    if (ignoreList.Contains(obj)) return;

    if (first || isBone[obj.name] || !onlyBones)
    {
      CloneAnimator_AddKey(instance, new StringBuilder(obj.name), time, LclTranslation(lct[obj.name]), LclRotation(lcr[obj.name]), LclScale(lcs[obj.name]), interpolationType, true, true, true);

      for (int i = 0; i < obj.childCount; i++)
      {
        AddKeys(obj.GetChild(i), ignoreList, lcr, lct, lcs, isBone, onlyBones, time, interpolationType, false);
      }
    }
  }

  /// <summary>
  /// Live-pose variant that reads each transform's current local values instead of dictionaries.
  /// Translation is flagged only on the node named hipName, rotation on every node and scale on
  /// none. Translation is taken relative to root with parent scales folded in.
  /// </summary>
  public void AddKeys(Transform obj , List<Transform> ignoreList, Transform root, Dictionary<string, bool> isBone,string hipName, double time, bool onlyBones, int interpolationType, bool first = true)
  {
    if (ignoreList.Contains(obj)) return;

    if (first || isBone[obj.name] || !onlyBones)
    {
      CloneAnimator_AddKey(instance, new StringBuilder(obj.name), time, LclTranslation(obj,root), LclRotation(obj), LclScale(obj), interpolationType, hipName == obj.name, true, false);
      if (printToFile) {

        // One text line per key, in the order name, time, translation xyz, rotation xyz, scale
        // xyz, separated by spaces.
        File.AppendAllText(filename,  "key " + obj.name + " " + time + " " + LclTranslation(obj,root)[0] + " " + LclTranslation(obj,root)[1] + " " + LclTranslation(obj,root)[2] + " " + LclRotation(obj)[0] + " " + LclRotation(obj)[1] + " " + LclRotation(obj)[2] + " " + LclScale(obj)[0] + " " + LclScale(obj)[1] + " " + LclScale(obj)[2] + "\n");
      }
      for (int i = 0; i < obj.childCount; i++) {
        AddKeys(obj.GetChild(i), ignoreList, root, isBone, hipName, time, onlyBones, interpolationType,false);
      }
    }
  }

  double[] LclRotation(Transform obj) {
    return LclRotation(obj.localRotation);
  }
  double[] LclRotation(Quaternion rot)
  {
    // Negating x and w gives the same rotation as negating y and z, which mirrors it in X to match
    // LclTranslation. eulerAngles then returns degrees in the 0 to 360 range.
    rot.x = -rot.x;
    rot.w = -rot.w;
    var r = rot.eulerAngles;
    return new double[] { (double)r.x, (double)r.y, (double)r.z };
  }

  double[] LclScale(Transform obj)
  {
    return LclScale(obj.localScale);
  }

  /// <summary>
  /// Every exported scale is (1, 1, 1), and the scale argument is not read.
  /// </summary>
  double[] LclScale(Vector3 scale)
  {
    var s = new double[3];
    s[0] = 1;
    s[1] = 1;
    s[2] = 1;
    return s;
  }

  #endregion

  /// <summary>
  /// Frees the native handle; the field keeps its old value, so no other method may be called
  /// afterwards.
  /// </summary>
  public void Destroy()
  {
    CloneAnimator_Destroy(instance);
  }

  #region Rotation to Euler conversion
  /// <summary>
  /// Sequences whose first and last letters match go to twoaxisrot; the other six go to
  /// threeaxisrot.
  /// </summary>
  enum RotSeq { zyx, zyz, zxy, zxz, yxz, yxy, yzx, yzy, xyz, xyx, xzy, xzx };

  /// <summary>
  /// Angles are in radians; the middle one comes from Acos, so it lies in 0 to π.
  /// </summary>
  Vector3 twoaxisrot(float r11, float r12, float r21, float r31, float r32)
  {
    Vector3 f;
    f.x = Mathf.Atan2(r11, r12);
    f.y = Mathf.Acos(r21);
    f.z = Mathf.Atan2(r31, r32);
    return f;
  }

  /// <summary>
  /// Angles are in radians; the middle one comes from Asin, so it lies in -π/2 to π/2, and the
  /// outer two come from Atan2, in -π to π.
  /// </summary>
  Vector3 threeaxisrot(float r11, float r12, float r21, float r31, float r32)
  {
    Vector3 f;
    f.x = Mathf.Atan2(r31, r32);
    f.y = Mathf.Asin(r21);
    f.z = Mathf.Atan2(r11, r12);
    return f;
  }

  /// <summary>
  /// Builds the rotation-matrix terms for rotSeq from q and hands them to the two-axis or
  /// three-axis solver. q should be unit length so that the middle term stays within [-1, 1].
  /// Example: the identity (0, 0, 0, 1) with zyx gives the terms 0, 1, 0, 0, 1 and the angles (0,
  /// 0, 0).
  /// </summary>
  Vector3 quaternion2Euler(Quaternion q, RotSeq rotSeq)
  {
    switch (rotSeq)
    {
      case RotSeq.zyx:
        return threeaxisrot(2 * (q.x * q.y + q.w * q.z),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z,
          -2 * (q.x * q.z - q.w * q.y),
          2 * (q.y * q.z + q.w * q.x),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z);

      case RotSeq.zyz:
        return twoaxisrot(2 * (q.y * q.z - q.w * q.x),
          2 * (q.x * q.z + q.w * q.y),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z,
          2 * (q.y * q.z + q.w * q.x),
          -2 * (q.x * q.z - q.w * q.y));

      case RotSeq.zxy:
        return threeaxisrot(-2 * (q.x * q.y - q.w * q.z),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z,
          2 * (q.y * q.z + q.w * q.x),
          -2 * (q.x * q.z - q.w * q.y),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z);

      case RotSeq.zxz:
        return twoaxisrot(2 * (q.x * q.z + q.w * q.y),
          -2 * (q.y * q.z - q.w * q.x),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z,
          2 * (q.x * q.z - q.w * q.y),
          2 * (q.y * q.z + q.w * q.x));

      case RotSeq.yxz:
        return threeaxisrot(2 * (q.x * q.z + q.w * q.y),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z,
          -2 * (q.y * q.z - q.w * q.x),
          2 * (q.x * q.y + q.w * q.z),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z);

      case RotSeq.yxy:
        return twoaxisrot(2 * (q.x * q.y - q.w * q.z),
          2 * (q.y * q.z + q.w * q.x),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z,
          2 * (q.x * q.y + q.w * q.z),
          -2 * (q.y * q.z - q.w * q.x));

      case RotSeq.yzx:
        return threeaxisrot(-2 * (q.x * q.z - q.w * q.y),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z,
          2 * (q.x * q.y + q.w * q.z),
          -2 * (q.y * q.z - q.w * q.x),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z);

      case RotSeq.yzy:
        return twoaxisrot(2 * (q.y * q.z + q.w * q.x),
          -2 * (q.x * q.y - q.w * q.z),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z,
          2 * (q.y * q.z - q.w * q.x),
          2 * (q.x * q.y + q.w * q.z));

      case RotSeq.xyz:
        return threeaxisrot(-2 * (q.y * q.z - q.w * q.x),
          q.w * q.w - q.x * q.x - q.y * q.y + q.z * q.z,
          2 * (q.x * q.z + q.w * q.y),
          -2 * (q.x * q.y - q.w * q.z),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z);

      case RotSeq.xyx:
        return twoaxisrot(2 * (q.x * q.y + q.w * q.z),
          -2 * (q.x * q.z - q.w * q.y),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z,
          2 * (q.x * q.y - q.w * q.z),
          2 * (q.x * q.z + q.w * q.y));

      case RotSeq.xzy:
        return threeaxisrot(2 * (q.y * q.z + q.w * q.x),
          q.w * q.w - q.x * q.x + q.y * q.y - q.z * q.z,
          -2 * (q.x * q.y - q.w * q.z),
          2 * (q.x * q.z + q.w * q.y),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z);

      case RotSeq.xzx:
        return twoaxisrot(2 * (q.x * q.z - q.w * q.y),
          2 * (q.x * q.y + q.w * q.z),
          q.w * q.w + q.x * q.x - q.y * q.y - q.z * q.z,
          2 * (q.x * q.z + q.w * q.y),
          -2 * (q.x * q.y - q.w * q.z));

      // Reached only by a value cast outside the defined sequences, which yields zero angles.
      default:
        Debug.LogError("No good sequence");
        return Vector3.zero;
    }
  }
  #endregion
}
