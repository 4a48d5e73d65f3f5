/*
 * An owner that exposes its GameObject and whether it is still alive.
 */
using Jalvorix.Smartsuit.Commands;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads {
    public interface IThreadOwner {
        GameObject gameObject { get; }
        bool Alive();
    }
}
