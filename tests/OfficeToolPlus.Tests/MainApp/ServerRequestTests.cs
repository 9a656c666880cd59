/*
 * Tests the downloader against a one-shot HttpListener on localhost. ServeOnce finds a free port,
 * answers a single request with the given status and a four-byte body, then stops listening. The
 * tests check the bytes written, the last progress report, and that an error status throws with
 * nothing written.
 */
using System.Net;
using System.Net.Sockets;
using OfficeToolPlus.Functions.Server;

namespace OfficeToolPlus.Tests.MainApp;

public class ServerRequestTests
{
    /// <summary>
    /// Answers one request on this machine with the status and the body "file", sent chunked (with
    /// no length) or not.
    /// </summary>
    private static Uri ServeOnce(HttpStatusCode status, bool chunked)
    {
        // Binding to port 0 lets the system choose a free port, which is then released for
        // HttpListener to use.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://localhost:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            context.Response.StatusCode = (int)status;
            context.Response.SendChunked = chunked;
            await context.Response.OutputStream.WriteAsync("file"u8.ToArray());
            context.Response.Close();
            listener.Stop();
        });
        return new Uri($"http://localhost:{port}/file");
    }

    [Fact]
    public async Task ABodyWithoutALengthIsDownloadedWithProgress()
    {
        using var stream = new MemoryStream();
        var progress = new List<(long Read, long Total)>();

        await ServerRequest.DownloadFileAsync(ServeOnce(HttpStatusCode.OK, true), stream, (read, total) => progress.Add((read, total)));

        Assert.Equal("file"u8.ToArray(), stream.ToArray());
        // With chunked transfer no length is known, so the reported total is -1 while the read
        // count reaches all 4 bytes.
        Assert.Equal((4, -1), progress[^1]);
    }

    [Fact]
    public async Task AnErrorStatusFailsTheDownloadAndWritesNothing()
    {
        using var stream = new MemoryStream();

        await Assert.ThrowsAsync<HttpRequestException>(() => ServerRequest.DownloadFileAsync(ServeOnce(HttpStatusCode.NotFound, false), stream));

        // The 404 throws before any body bytes reach the stream.
        Assert.Equal(0, stream.Length);
    }
}
