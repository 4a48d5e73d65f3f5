/*
 * Variable asset that holds a RecInfo, created from the Studio/Variables/Recording menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RecInfoVariable.Asset", menuName = "Studio/Variables/Recording", order = 0)]
public class RecInfoVariable : Variable<RecInfo>{}
