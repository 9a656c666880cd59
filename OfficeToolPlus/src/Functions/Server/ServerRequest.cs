/*
 * Fetches remote content in two ways. GetStringFromWeb downloads a page as UTF-8 text on a
 * separate thread, waits for it no longer than a given time, and hands back whatever text was
 * ready. DownloadFileAsync copies a file or web resource into the caller's stream and can report
 * bytes done and the total after each chunk. Errors in the text download are written to the shared
 * string logger instead of being thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeToolPlus.Functions.Logger;

namespace OfficeToolPlus.Functions.Server
{
    public class ServerRequest
    {
        /// <summary>
        /// Writes to the in-memory log list that every StringLogger shares.
        /// </summary>
        private static readonly ILogger stringLogger = new StringLogger();

        public static bool GetStringFromWeb(string link, out string outputString, int millisecondsTimeout = 10000)
        {
            var resetEvent = new ManualResetEvent(false);
            var client = new WebClient { Encoding = Encoding.UTF8 };
            // Captured by the thread. The caller reads it once after the wait, so text that
            // arrives after the timeout is never returned.
            var outString = string.Empty;

            var thread = new Thread(_ =>
            {
                try
                {
                    outString = client.DownloadString(link);
                    // The caller closes the event after its wait, so a late finish past the
                    // timeout must not call Set on a closed handle; the lock keeps the close
                    // from coming between the check and the Set.
                    lock (resetEvent)
                    {
                        if (!resetEvent.SafeWaitHandle.IsClosed)
                        {
                            resetEvent.Set();
                        }
                    }
                }
                catch (Exception ex)
                {
                    stringLogger.LogMessage(LogLevel.Error, "ServerRequest", ex.Message);
                    // Besides the top message, the deepest of up to two levels of inner exception
                    // is logged.
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException.InnerException != null)
                        {
                            stringLogger.LogMessage(LogLevel.Error, "ServerRequest", ex.InnerException.InnerException.Message);
                        }
                        else
                        {
                            stringLogger.LogMessage(LogLevel.Error, "ServerRequest", ex.InnerException.Message);
                        }
                    }

                    lock (resetEvent)
                    {
                        if (!resetEvent.SafeWaitHandle.IsClosed)
                        {
                            resetEvent.Set();
                        }
                    }
                }
                finally
                {
                    // Runs on both paths, so the client is released even when the caller has
                    // already timed out.
                    client.Dispose();
                }
            });

            thread.Start();
            // True when the thread signalled within the timeout. That happens after success and
            // also after a logged failure, so true with an empty string means the download threw.
            // With the default 10000, a server that answers after 12 seconds gives false.
            var finished = resetEvent.WaitOne(millisecondsTimeout);
            lock (resetEvent)
            {
                resetEvent.Close();
            }

            outputString = outString;
            return finished;
        }

        public static async Task DownloadFileAsync(Uri uri, Stream toStream, Action<long, long>? progressCallback = null, CancellationToken cancellationToken = default)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            if (toStream == null)
            {
                throw new ArgumentNullException(nameof(toStream));
            }

            // A file URI is read from disk by its local path, and every other scheme goes through
            // HTTP.
            if (uri.IsFile)
            {
                // File

                await using (var fromStream = File.OpenRead(uri.LocalPath))
                {
                    if (progressCallback != null)
                    {
                        // The file length is known up front, so the callback always gets a real
                        // total. For a 10000 byte file it sees 4096, 8192 and then 10000.
                        var total = fromStream.Length;
                        var buffer = new byte[1024 * 4];
                        long read = 0;

                        int count;
                        while ((count = await fromStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                        {
                            await toStream.WriteAsync(buffer, 0, count, cancellationToken).ConfigureAwait(false);

                            read += count;
                            progressCallback(read, total);
                        }
                    }
                    else
                    {
                        // Without a callback the stream is copied in one call and no progress is
                        // reported.
                        await fromStream.CopyToAsync(toStream, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            else
            {
                // Web

                using (var httpClient = new HttpClient())
                using (var responseMessage = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false))
                {
                    // An error status, such as not found, fails the download before its page is
                    // written to the stream.
                    responseMessage.EnsureSuccessStatusCode();
                    if (progressCallback != null)
                    {
                        var contentLength = responseMessage.Content.Headers.ContentLength;
                        // Without a Content-Length header, the total passed to the callback is -1
                        // and the length check after the loop is skipped.
                        var total = contentLength ?? -1;
                        long read = 0;

                        // The request finished once the headers arrived, so this stream reads the
                        // body from the network as the loop pulls each chunk.
                        await using (var fromStream = await responseMessage.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false))
                        {
                            var buffer = new byte[1024 * 4];

                            int count;
                            while ((count = await fromStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                            {
                                await toStream.WriteAsync(buffer, 0, count, cancellationToken).ConfigureAwait(false);

                                read += count;
                                progressCallback(read, total);
                            }
                        }

                        // With a known length, a body that ends short of it counts as failed.
                        if (total != -1 && read != total)
                        {
                            throw new HttpRequestException("Can't download a require file.");
                        }
                    }
                    else
                    {
                        // Because the request only waited for the headers, the body is read from
                        // the network here while it is being copied.
                        await responseMessage.Content.CopyToAsync(toStream, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }
    }
}
