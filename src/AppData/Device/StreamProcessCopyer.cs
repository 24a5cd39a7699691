/*
 * Copies one stream into another in fixed-size chunks, flushing after each chunk.
 * StreamProcessCopyer reports percent progress to an IProgress, checks its UserAbort flag between
 * chunks, and then signals completion through the progress object and an optional callback.
 * StreamCopyer does the bare copy, with no progress and no error handling. Neither class closes
 * the streams it is given.
 */
using System;
using System.Linq;
using System.IO;

namespace ZALRELIN.AppData.Device
{
    public class StreamProcessCopyer
    {
        private Stream srcStream;
        private Stream destStream;
        private IProgress progress;
        private SyncCompletedHandler complete;
        private int bufferSize;
        bool invokeComplete = true;

        public StreamProcessCopyer(Stream srcStream, Stream destStream, IProgress progress, SyncCompletedHandler complete, int bufferSize,bool invokeComplete)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }

            if (destStream == null)
            {
                throw new ArgumentNullException("destStream");
            }

            if (progress == null)
            {
                throw new ArgumentNullException("progress");
            }

            // A non-positive size is rejected, since a zero-length buffer would make Read return 0
            // and end the copy at once.
            if (bufferSize <= 0)
            {
                throw new ArgumentNullException("bufferSize");
            }

            this.srcStream = srcStream;
            this.destStream = destStream;
            this.progress = progress;
            this.complete = complete;
            this.bufferSize = bufferSize;
            this.invokeComplete = invokeComplete;
        }

        public StreamProcessCopyer(Stream srcStream, Stream destStream, IProgress progress, SyncCompletedHandler complete, int bufferSize)
            : this(srcStream, destStream, progress, complete, bufferSize,true)
        { }

        public void Excute()
        {
            // Progress state is reset so that a reused IProgress does not carry an earlier result
            // or error text.
            progress.SyncResult = SyncResult.Success;
            progress.ErrorText = string.Empty;

            byte[] buffer = new byte[bufferSize];
            int readCount;
            long hasRead = 0;


            try
            {
                // Length is read before copying. A stream without a length throws
                // NotSupportedException, which the catch below turns into Failed.
                long fileLength = srcStream.Length;

                while ((readCount = srcStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    hasRead += readCount;

                    // The abort check runs after a chunk is read but before it is written, so a
                    // cancelled copy drops that last chunk.
                    lock (progress.SyncRoot)
                    {
                        if (progress.UserAbort)
                        {
                            progress.SyncResult = SyncResult.Cancelled;
                            break;
                        }
                    }
                    destStream.Write(buffer, 0, readCount);
                    destStream.Flush();

                    // Example: a 1000-byte source with a 300-byte buffer reports 30, 60, 90 and
                    // 100. Math.Min holds the value at 100 if the stream yields more bytes than
                    // Length.
                    progress.OnProgress(Math.Min((int)((double)hasRead / fileLength * 100), 100));
                }
            }
            catch (Exception ex)
            {
                // Any read or write error ends the copy as Failed with a fixed error text. The
                // exception itself is only logged.
                Loger.WriteLine(string.Format("Stream Copy Exception:{0}", ex.Message), LogerLevel.Debug);
                progress.SyncResult = SyncResult.Failed;
                progress.ErrorText = "Read Stream or Write Error";
            }

            if (invokeComplete)
            {
                // Reports 100 and fires completion even when the copy was cancelled or failed.
                // Callers tell these cases apart by SyncResult.
                progress.OnProgress(100);
                progress.FireComplete();
                if (complete != null)
                {
                    // The completion args carry no user state and error code 0.
                    complete(this, new SyncCompletedEventArgs(null, progress.SyncResult, 0, progress.ErrorText));
                }
            }
        }

    }

    public class StreamCopyer
    {
        private Stream srcStream;
        private Stream destStream;
        private int bufferSize;

        public StreamCopyer(Stream srcStream, Stream destStream, int bufferSize)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }

            if (destStream == null)
            {
                throw new ArgumentNullException("destStream");
            }
            if (bufferSize <= 0)
            {
                throw new ArgumentNullException("bufferSize");
            }

            this.srcStream = srcStream;
            this.destStream = destStream;
            this.bufferSize = bufferSize;
        }

        /// <summary>
        /// Exceptions from either stream propagate to the caller.
        /// </summary>
        public void Excute()
        {
            byte[] buffer = new byte[bufferSize];
            int readCount;

            while ((readCount = srcStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                destStream.Write(buffer, 0, readCount);
                destStream.Flush();
            }
        }
    }
}
