/*
 * Declares the position array of the partial PositionBuffer struct.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public partial struct PositionBuffer
    {
        Vector3[] positions;
    }
}
