/*
 * Wraps a stream so that each write also reports percent progress against an expected total size.
 * When the progress helper signals an abort, the write ends by throwing
 * WirteProcessStreamUserAbortException. All other members pass straight through to the wrapped
 * stream, and only Write updates the byte count and percentage.
 */
using System;
using System.Linq;
using System.IO;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 用户取消写操作的异常
    /// </summary>
    public class WirteProcessStreamUserAbortException : Exception
    {
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public WirteProcessStreamUserAbortException():base("UserAbort")
        { }
    }

    /// <summary>
    /// 封装一个输出流，写操作时报告进度信息
    /// </summary>
    public class WriteProcessStream : Stream
    {
        Stream stream;
        IProgress progress;
        /// <summary>
        /// Expected total size. It must be positive, because Write divides by it and zero throws
        /// DivideByZeroException.
        /// </summary>
        long writeSize;
        /// <summary>
        /// Bytes written so far, capped at writeSize. Reads, seeks and Position changes do not
        /// alter it.
        /// </summary>
        long hasWriteLength;
        /// <summary>
        /// Kept between writes together with oldPercent and passed by reference to
        /// IProgressHelper.Async, which may update both.
        /// </summary>
        SyncResult syncResult;
        int oldPercent;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="progress"></param>
        /// <param name="writeSize"></param>
        public WriteProcessStream(Stream stream, IProgress progress, long writeSize)
        {
            this.stream = stream;
            this.progress = progress;
            this.writeSize = writeSize;
        }
        /// <summary>
        /// 检查是否可读
        /// </summary>
        public override bool CanRead
        {
            get { return stream.CanRead; }
        }
        /// <summary>
        /// 检查是否可以搜索
        /// </summary>
        public override bool CanSeek
        {
            get { return stream.CanSeek; }
        }
        /// <summary>
        /// 检查是否可写
        /// </summary>
        public override bool CanWrite
        {
            get { return stream.CanWrite; }
        }
        /// <summary>
        /// 刷新，实际上调用的底层流的刷新功能
        /// </summary>
        public override void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// 得到底层流的长度
        /// </summary>
        public override long Length
        {
            get { return stream.Length; }
        }

        /// <summary>
        /// 得到或设置底层流的位置
        /// </summary>
        public override long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// 写操作，报告进度
        /// </summary>
        /// <param name="buffer">输入流，整个写操作都是对此参数的操作</param>
        /// <param name="offset">设置偏移，一般为0</param>
        /// <param name="count">指定写入的字节数</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Data reaches the inner stream before progress is checked, so an abort still leaves
            // this chunk written.
            stream.Write(buffer, offset, count);

            hasWriteLength += count;

            if (writeSize < hasWriteLength)
            {
                // The cap keeps the percentage at 100 or below. Example: writeSize 1000 with
                // writes of 400 gives 40 and 80, then 1200 is capped to 1000, giving 100.
                hasWriteLength = Math.Min(this.writeSize, this.hasWriteLength);
            }

            int percent = (int)(hasWriteLength * 100 / this.writeSize);

            // A true result ends the write with an exception, which the caller has to catch to
            // stop its copy.
            if (IProgressHelper.Async(progress, ref syncResult, ref oldPercent, percent))
            {
                //user abort
                 throw new WirteProcessStreamUserAbortException();
            }
        }
        /// <summary>
        /// 定位，实际上调用的底层流的定位功能
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }
         /// <summary>
        /// 设置长度
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }
    }
}
