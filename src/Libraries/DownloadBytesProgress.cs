/*
 * Read-only snapshot of one file's download, with completion ratio and finished flag computed from
 * two byte counts.
 */
namespace ralvoria.Libraries
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes)
        {
            this.Filename = fileName;
            this.BytesReceived = bytesReceived;
            this.TotalBytes = totalBytes;
        }

        public int TotalBytes { get; private set; }

        public int BytesReceived { get; private set; }

        /// <summary>
        /// A fraction, not a percent: 50 of 200 bytes gives 0.25; a zero TotalBytes gives NaN or
        /// infinity.
        /// </summary>
        public float PercentComplete { get { return (float)BytesReceived / TotalBytes; } }

        public string Filename { get; private set; }

        public bool IsFinished { get { return this.BytesReceived == this.TotalBytes; } }
        }
}
