/*
 * Runs a task, with the scheduling left to the implementation.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.API {
    public interface IExecutor {

        void Execute(Action task);
    }
}
