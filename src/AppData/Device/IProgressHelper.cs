/*
 * Checks a progress object for a user abort under its SyncRoot and otherwise forwards a percentage
 * to it. Both methods return true when the caller should stop.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    public static class IProgressHelper
    {
        public static bool Async(IProgress asyncTask, ref SyncResult syncResult, ref int oldPercent, int currentPercent)
        {
            lock (asyncTask.SyncRoot)
            {
                if (asyncTask.UserAbort)
                {
                    syncResult = SyncResult.Cancelled;
                    return true;
                }
            }
            // Only a changed value is reported. oldPercent is updated, so repeated calls with the
            // same value in a loop report nothing.
            if (currentPercent != oldPercent)
            {
                oldPercent = currentPercent;
                asyncTask.OnProgress(oldPercent);
            }
            return false;
        }

        public static bool Async(IProgress progress, int percent)
        {
            lock (progress.SyncRoot)
            {
                if (progress.UserAbort)
                {
                    // This overload records the cancellation on the progress object itself rather
                    // than through a ref argument.
                    progress.SyncResult = SyncResult.Cancelled;
                    return true;
                }
            }
            progress.OnProgress(percent);
            return false;
        }
    }
}
