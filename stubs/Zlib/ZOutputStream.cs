// Stand-in for ComponentAce's zlib port: ZOutputStream(Stream) inflates the zlib stream written to
// it into the stream it wraps, on System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    public class ZOutputStream : IDisposable
    {
        readonly Stream output;
        readonly MemoryStream input = new MemoryStream();

        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            input.Write(buffer, offset, count);
        }

        public void finish()
        {
            input.Position = 0;
            using (ZLibStream inflater = new ZLibStream(input, CompressionMode.Decompress, true))
            {
                inflater.CopyTo(output);
            }
            input.SetLength(0);
        }

        public void Dispose()
        {
            input.Dispose();
        }
    }
}
