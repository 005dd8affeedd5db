// Stand-in for the document conversion web API that the app calls (see ConversionUtil), which can't be had here.
// It serves the same six endpoints on a loopback address and does the conversions with Debian's
// LibreOffice (soffice) and Ghostscript (gs), one task at a time.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SelroZa.Conversion.Document;
using SelroZa.Conversion.Document.Types;
using SelroZa.Conversion.Document.Types.Request;

namespace ConversionApi
{
    /// <summary>
    /// Serves the six endpoints with minimal APIs on the URL after --urls, or on loopback port 5080
    /// if none is given. Each upload goes to one ConversionQueue, whose single background thread
    /// works through tasks in arrival order in a per-task folder under a random temp root and then
    /// marks each one Completed or Failed. Request bodies are gzip-decoded only when
    /// Content-Encoding says gzip, and results are always sent gzip-compressed. A file with an
    /// unrecognised extension, a Word request for a non-PDF, or a tool that fails or runs past
    /// three minutes ends as Failed. A PDF asked for as PDF comes back unchanged, and a TIFF
    /// request without a positive resolution uses 100 dpi.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080";

            WebApplication app = ConversionApiHost.Start(url);
            Console.WriteLine("Conversion API listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }

    public static class ConversionApiHost
    {
        private const string Prefix = "/api/DocumentConverter/";

        public static WebApplication Start(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();

            var queue = new ConversionQueue();
            app.Lifetime.ApplicationStopped.Register(queue.Stop);

            app.MapPost(Prefix + "AddToPDFConversionQueue", async (HttpRequest request) =>
            {
                var body = await readBody<AddToPDFConversionQueueRequest>(request);
                return json(new { Id = queue.Add("pdf", body.FileName, body.FileBytes, null) });
            });

            app.MapPost(Prefix + "AddToTIFFConversionQueue", async (HttpRequest request) =>
            {
                var body = await readBody<AddToTIFFConversionQueueRequest>(request);
                return json(new { Id = queue.Add("tiff", body.FileName, body.FileBytes, body.TargetResolution) });
            });

            app.MapPost(Prefix + "AddToDOCXConversionQueue", async (HttpRequest request) =>
            {
                var body = await readBody<AddToDOCXConversionQueueRequest>(request);
                return json(new { Id = queue.Add("docx", body.FileName, body.FileBytes, null) });
            });

            app.MapGet(Prefix + "CheckConversionStatus", (string taskId) =>
            {
                ConversionTask task = queue.Find(taskId);
                return task == null ? Results.NotFound() : json(new ConversionTaskStatus { Status = task.Status });
            });

            app.MapGet(Prefix + "DownloadResult", (string taskId) =>
            {
                ConversionTask task = queue.Find(taskId);
                if (task == null || task.Status != EnmConversionStatus.Completed)
                {
                    return Results.NotFound();
                }

                return Results.Bytes(gzip(task.Result), "application/octet-stream");
            });

            app.MapDelete(Prefix + "DeleteTask", (string taskId) =>
            {
                queue.Delete(taskId);
                return Results.Ok();
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static IResult json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json");
        }

        private static async Task<T> readBody<T>(HttpRequest request) where T : class
        {
            var raw = new MemoryStream();
            await request.Body.CopyToAsync(raw);
            raw.Position = 0;

            bool zipped = request.Headers.ContentEncoding.Any(x => x != null && x.Contains("gzip", StringComparison.OrdinalIgnoreCase));
            using (var reader = new StreamReader(zipped ? new GZipStream(raw, CompressionMode.Decompress) : raw, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        private static byte[] gzip(byte[] data)
        {
            var output = new MemoryStream();
            using (var zip = new GZipStream(output, CompressionLevel.Fastest))
            {
                zip.Write(data, 0, data.Length);
            }

            return output.ToArray();
        }
    }

    internal class ConversionTask
    {
        public string Id;
        public string Target;
        public string FileName;
        public byte[] FileBytes;
        public int Resolution;
        public byte[] Result;
        public volatile EnmConversionStatus Status;
    }

    internal class ConversionQueue
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(3);

        private readonly ConcurrentDictionary<string, ConversionTask> tasks = new ConcurrentDictionary<string, ConversionTask>();
        private readonly BlockingCollection<ConversionTask> pending = new BlockingCollection<ConversionTask>();
        private readonly string root = Path.Combine(Path.GetTempPath(), "ConversionApi-" + Guid.NewGuid().ToString("N"));
        private readonly string profile;

        public ConversionQueue()
        {
            profile = "-env:UserInstallation=" + new Uri(Path.Combine(root, "profile")).AbsoluteUri;
            new Thread(work) { IsBackground = true, Name = "ConversionWorker" }.Start();
        }

        public string Add(string target, string fileName, byte[] fileBytes, int? resolution)
        {
            var task = new ConversionTask
            {
                Id = Guid.NewGuid().ToString("N"),
                Target = target,
                FileName = fileName,
                FileBytes = fileBytes,
                Resolution = resolution > 0 ? resolution.Value : 100,
                Status = EnmConversionStatus.Waiting
            };

            tasks[task.Id] = task;
            pending.Add(task);
            return task.Id;
        }

        public ConversionTask Find(string id)
        {
            return id != null && tasks.TryGetValue(id, out ConversionTask task) ? task : null;
        }

        public void Delete(string id)
        {
            if (id != null && tasks.TryRemove(id, out ConversionTask task))
            {
                deleteFolder(Path.Combine(root, task.Id));
            }
        }

        public void Stop()
        {
            pending.CompleteAdding();
            deleteFolder(root);
        }

        private void work()
        {
            foreach (ConversionTask task in pending.GetConsumingEnumerable())
            {
                if (!tasks.ContainsKey(task.Id))
                {
                    continue; // deleted while waiting
                }

                string dir = Path.Combine(root, task.Id);
                try
                {
                    task.Result = convert(task, dir);
                }
                catch (Exception)
                {
                    task.Result = null;
                }

                deleteFolder(dir);

                task.FileBytes = null;
                task.Status = task.Result != null ? EnmConversionStatus.Completed : EnmConversionStatus.Failed;
            }
        }

        private byte[] convert(ConversionTask task, string dir)
        {
            string name = Path.GetFileName(task.FileName ?? "");
            bool known = FormatHelper.IsWord(name) || FormatHelper.IsPowerPoint(name) || FormatHelper.IsExcel(name)
                || FormatHelper.IsMail(name) || FormatHelper.IsVisio(name) || FormatHelper.IsImage(name)
                || FormatHelper.IsXps(name) || FormatHelper.IsWeb(name) || FormatHelper.IsPdf(name);
            bool isPdf = FormatHelper.IsPdf(name);

            if (!known || task.FileBytes == null || (task.Target == "docx" && !isPdf))
            {
                return null;
            }

            if (isPdf && task.Target == "pdf")
            {
                return task.FileBytes;
            }

            Directory.CreateDirectory(dir);
            string input = Path.Combine(dir, name);
            File.WriteAllBytes(input, task.FileBytes);

            string output;
            if (task.Target == "docx")
            {
                output = office(input, dir, "docx", "--infilter=writer_pdf_import");
            }
            else
            {
                output = isPdf ? input : office(input, dir, "pdf", null);
                if (output != null && task.Target == "tiff")
                {
                    string tiff = Path.Combine(dir, "out.tif");
                    output = run("gs", "-q", "-dNOPAUSE", "-dBATCH", "-dSAFER", "-sDEVICE=tiffg4", "-r" + task.Resolution,
                        "-sOutputFile=" + tiff, output) ? tiff : null;
                }
            }

            return output != null && File.Exists(output) ? File.ReadAllBytes(output) : null;
        }

        private string office(string input, string dir, string format, string filter)
        {
            var args = new[] { "--headless", profile, filter, "--convert-to", format, "--outdir", dir, input };
            string output = Path.Combine(dir, Path.GetFileNameWithoutExtension(input) + "." + format);
            return run("soffice", args.Where(x => x != null).ToArray()) && File.Exists(output) ? output : null;
        }

        private static bool run(string fileName, params string[] args)
        {
            var info = new ProcessStartInfo(fileName)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }

            using (Process process = Process.Start(info))
            {
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                if (!process.WaitForExit(Timeout))
                {
                    process.Kill(true);
                    return false;
                }

                return process.ExitCode == 0;
            }
        }

        private static void deleteFolder(string dir)
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception)
            {
                // missing, or best effort while a process still holds it
            }
        }
    }
}
