/*
 * Starts and stops capture, optionally with a base file name, and reports the recording state.
 */
namespace Jalvorix.Smartsuit.Studio {

    public interface IRecorder {
        bool IsRecording();
        void StartCapture();
        void StartCapture(string baseFileName);
        void StopCapture();
    }
}
