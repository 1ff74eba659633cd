/*
 * Writes raw HTTP/1.1 responses straight onto a stream: an empty 404, a 500 whose body is the
 * exception text, or a 200 with a body copied from another stream. Static content comes from
 * manifest resources embedded in the running assembly, found by a fixed name prefix. Dynamic
 * content is first buffered in memory, so its length is known before headers go out and a failure
 * while producing it becomes a 500.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace TelriTra.Web
{
    static class HttpResponse
    {
        /// <summary>
        /// UTF8Encoding(false) emits no byte-order mark, so header lines and 500 bodies start with
        /// their real first bytes.
        /// </summary>
        public static readonly Encoding encoding = new System.Text.UTF8Encoding(false);
        const string staticContentRoot = "TelriTra.WebServer.";

        static StreamWriter headerWriter(Stream response)
        {
            // leaveOpen is true, so disposing the writer flushes it without closing the response
            // stream that the body is written to next.
            return new StreamWriter(response, encoding, 1024, true);
        }

        public static async Task http404(this Stream response)
        {
            using (var h = headerWriter(response))
            {
                await h.WriteLineAsync("HTTP/1.1 404 Not Found");
                await h.WriteLineAsync("Content-Length: 0");
                await h.WriteLineAsync();
                await h.FlushAsync();
            }
        }

        static async Task http500(this Stream response, Exception ex)
        {
            // The body is encoded before the headers so Content-Length counts bytes, not
            // characters; "é" adds 2.
            var data = encoding.GetBytes(ex.ToString());
            using (var h = headerWriter(response))
            {
                await h.WriteLineAsync("HTTP/1.1 500 Internal Server Error");
                await h.WriteLineAsync("Content-Type: text/plain; charset=utf-8");
                await h.WriteLineAsync("Content-Length: " + data.Length);
                await h.WriteLineAsync();
                // The headers must leave the writer's buffer before body bytes go straight to the
                // stream, or the body could arrive ahead of them.
                await h.FlushAsync();

            }
            await response.WriteAsync(data);
            await response.FlushAsync();
        }

        static async Task http200(this Stream response, Stream source, string contentType, bool noCache)
        {
            using (var h = headerWriter(response))
            {
                await h.WriteLineAsync("HTTP/1.1 200 OK");


                await h.WriteLineAsync("Content-Type: " + contentType);
                // This needs a source stream whose length is known, positioned at its start, since
                // CopyToAsync copies from the current position.
                await h.WriteLineAsync("Content-Length: " + source.Length);

                if (noCache)
                {
                    await h.WriteLineAsync("Cache-control: no-cache");
                    await h.WriteLineAsync("Cache-control: no-store");
                    await h.WriteLineAsync("Pragma: no-cache");
                    await h.WriteLineAsync("Expires: 0");
                }

                await h.WriteLineAsync();
                await h.FlushAsync();
            }
            await source.CopyToAsync(response);
            await response.FlushAsync();
        }

        public static async Task serveResource(this Stream response, string resource, string contentType)
        {
            // For example, "index.html" becomes "TelriTra.WebServer.index.html".
            var resourceFile = staticContentRoot + resource;
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Retrieve the resource stream.
            var stm = assembly.GetManifestResourceStream(resourceFile);
            // This is null when no embedded resource has that full name, which gives a 404.
            if (null == stm)
            {
                await response.http404();
            }
            else
            {
                using (stm)
                    await http200(response, stm, contentType, false);
            }
        }

        public static async Task serveDynamic(this Stream response, Func<Stream, Task> produceData, string contentType)
        {
            Exception ex = null;
            // Output is buffered whole so its length is known and an exception can still become a
            // 500 before anything is sent.
            using (var stm = new MemoryStream())
            {
                try
                {
                    await produceData(stm);
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                }
                if (null != ex)
                {
                    await http500(response, ex);
                }
                else
                {
                    // produceData leaves the position at the end, so without rewinding nothing
                    // would be copied.
                    stm.Seek(0, SeekOrigin.Begin);
                    await Task.Run(() =>
                        HttpResponse.http200(response, stm, contentType, true));
                }
            }
        }
    }
}
