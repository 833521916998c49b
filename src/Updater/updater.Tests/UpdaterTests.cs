/*
 * Runs the updater against a small HTTP server on the loopback address, with
 * Config.HelpdeskBasePath and the desktop redirected into a temp folder of their own for each test
 * instance. The constructor picks a free port, points Config.obdalorURL at it and answers every
 * request from the files dictionary by URL path. Serve fills that dictionary with two zips, an
 * updater file and a versions.json whose URLs, MD5 hashes and sizes are computed from those same
 * bytes. Tests that need WinForms post their work through OnWindowThread to one shared STA thread
 * with a message loop and block until it finishes. Dispose stops the server and deletes the temp
 * folder and the temp files named with this instance's id.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using updater.checkVersions;
using updater.Helper;
using Xunit;

namespace updater.Tests
{
    /// <summary>
    /// Prüft den Updater gegen einen Updateserver auf 127.0.0.1; Helpdesk-Ordner und Desktop liegen in einem Temp-Ordner.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Built once when the type is initialised and shared by every test instance, so all
        /// WinForms work lands on the same message loop.
        /// </summary>
        private static readonly SynchronizationContext windowThread = StartWindowThread();
        /// <summary>
        /// Thirty-two hex digits with no hyphens. It names the temp folder and prefixes every
        /// served file, so names from different test instances stay apart.
        /// </summary>
        private readonly string id = Guid.NewGuid().ToString("N");
        private readonly string root;
        private readonly string url;
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Maps a request's absolute path, such as "/versions.json", to the response body; a path
        /// with no entry gets a 404 with an empty body.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public UpdaterTests()
        {
            root = Path.Combine(Path.GetTempPath(), id);
            Config.HelpdeskBasePath = Path.Combine(root, "Helpdesk");
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(root, "Desktop"));
            Directory.CreateDirectory(Path.Combine(root, "Desktop"));

            // Binding port 0 makes the OS choose a free port, which is read back and released so
            // HttpListener can take it.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            Config.obdalorURL = url;
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // Serves one request at a time until the listener is closed; after Close, the loop
            // ends either because IsListening is false or because the pending GetContextAsync
            // fails.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    files.TryGetValue(context.Request.Url.AbsolutePath, out byte[] body);
                    context.Response.StatusCode = body == null ? 404 : 200;
                    // On a miss, body is null, so zero bytes of an empty array are written.
                    context.Response.OutputStream.Write(body ?? new byte[0], 0, body?.Length ?? 0);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
            // Recursive, so the Helpdesk and Desktop trees go with the folder.
            Directory.Delete(root, true);
            // Removes temp files whose names start with the id and a hyphen, the same prefix the
            // served file names carry.
            foreach (var file in Directory.GetFiles(Path.GetTempPath(), id + "-*"))
                File.Delete(file);
        }

        [Fact]
        public async Task VersionCheckComparesLocalAndRemoteVersions()
        {
            Serve("17.0.2", 101);
            Write("java/release", Encoding.ASCII.GetBytes("IMPLEMENTOR=\"x\"\nJAVA_VERSION=\"17.0.2\"\n"));
            // The assertions below expect these four bytes to read as helpdesk version 100.
            Write("app/version.dat", new byte[] { 0, 0, 0, 100 });

            var versionChecker = new VersionChecker();
            versionChecker.GetLocalVersions();
            await versionChecker.FetchRemoteVersions();
            Assert.Equal("17.0.2", versionChecker.LocalJREVersion);
            Assert.Equal("100", versionChecker.LocalHelpdeskVersion);
            Assert.Equal("101", versionChecker.RemoteHelpdeskVersion);
            // Both JRE sides are 17.0.2, so no update; the local helpdesk 100 is behind the remote
            // 101, so it needs one.
            Assert.False(versionChecker.JreNeedsUpdate());
            Assert.True(versionChecker.HelpdeskNeedsUpdate());

            // With "101", equal to the remote helpdesk version, as second argument, no helpdesk
            // update is expected.
            var ignoring = new VersionChecker("", "101");
            ignoring.GetLocalVersions();
            await ignoring.FetchRemoteVersions();
            Assert.False(ignoring.HelpdeskNeedsUpdate());

            listener.Close();
            // Assert.ThrowsAsync checks the exact type, so the fetch against the closed server has
            // to throw Exception itself, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => new VersionChecker().FetchRemoteVersions());
        }

        [Fact]
        public void InstallReplacesOldFoldersWithZipContent()
        {
            Serve("21.0.1", 7);
            // The old files must be gone after each install, which shows that the folders are
            // replaced and not merged.
            Write("java/old.txt", new byte[0]);
            Write("app/old.txt", new byte[0]);
            PictureBox jreBox = null, helpdeskBox = null;

            // The Installer drives progress bars and picture boxes, so they are created and used
            // on the window thread.
            OnWindowThread(async () =>
            {
                jreBox = new PictureBox();
                helpdeskBox = new PictureBox();
                var installer = new Installer(new ProgressBar(), new ProgressBar(), new LoadingIndicatorHelper(jreBox), new LoadingIndicatorHelper(helpdeskBox));
                await installer.InstallJRE(url + "/" + id + "-jre.zip");
                await installer.InstallHelpdesk(url + "/" + id + "-helpdesk.zip");
            });

            // Only the release file from the zip may remain in java.
            Assert.Equal(new[] { Local("java/release") }, Directory.GetFiles(Local("java")));
            Assert.Equal(new byte[] { 0, 0, 0, 7 }, File.ReadAllBytes(Local("app/version.dat")));
            Assert.False(File.Exists(Local("app/old.txt")));
            // Both loading indicators are expected to end on a PNG image after a successful
            // install.
            Assert.Equal(ImageFormat.Png.Guid, jreBox.Image.RawFormat.Guid);
            Assert.Equal(ImageFormat.Png.Guid, helpdeskBox.Image.RawFormat.Guid);
        }

        [Fact]
        public async Task DownloadWithWrongHashThrows()
        {
            Serve("17.0.2", 1);
            // This string does not match the MD5 of the served bytes, so the download has to fail.
            await Assert.ThrowsAsync<Exception>(() => new Downloader().download(url + "/" + id + "-updater.exe", "0123456789abcdef0123456789abcdef"));
        }

        [Fact]
        public void WindowWithUpdateInstallsEverythingAndWritesShortcut()
        {
            Serve("17.0.2", 100);
            // The Helpdesk folder starts empty, so everything is installed; onlyUpdate true keeps
            // the Helpdesk from being started, and the job ends when the form closes itself after
            // its update run.
            OnWindowThread(() =>
            {
                var closed = new TaskCompletionSource<bool>();
                var form = new Form1(true);
                form.FormClosed += (sender, e) => closed.SetResult(true);
                form.Show();
                return closed.Task;
            });

            // The updater is expected in app under its own executable file name.
            string updaterInApp = Local("app/" + Path.GetFileName(Application.ExecutablePath));
            Assert.Equal("JAVA_VERSION=\"17.0.2\"", File.ReadAllText(Local("java/release")));
            Assert.Equal(new byte[] { 0, 0, 0, 100 }, File.ReadAllBytes(Local("app/version.dat")));
            Assert.Equal(files["/" + id + "-updater.exe"], File.ReadAllBytes(updaterInApp));
            Assert.Contains("TargetPath=" + updaterInApp, File.ReadAllText(Path.Combine(root, "Desktop", "Helpdesk.lnk")));
        }

        /// <summary>
        /// Führt die Arbeit auf dem Fenster-Thread aus, wie im Programm mit laufender Nachrichtenschleife.
        /// Mono stellt alle WinForms-Fortsetzungen dem ersten Thread zu, der sie nutzt, deshalb ein Thread für alle Tests.
        /// </summary>
        private static void OnWindowThread(Func<Task> job)
        {
            var done = new TaskCompletionSource<bool>();
            // Post runs an async lambda, so exceptions are caught inside it and handed to done
            // rather than lost on the window thread.
            windowThread.Post(async state =>
            {
                try
                {
                    await job();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            // Blocking here is possible because the job runs on the other thread; after 60 seconds
            // the test fails with the timeout message.
            Assert.True(done.Task.Wait(60000), "Zeitüberschreitung im Fenster-Thread");
        }

        private static SynchronizationContext StartWindowThread()
        {
            var context = new TaskCompletionSource<SynchronizationContext>();
            var thread = new Thread(() =>
            {
                // The context has to be created on the thread that then runs the loop, so it is
                // published from inside the thread.
                context.SetResult(new WindowsFormsSynchronizationContext());
                // Application.Run with no form keeps the message loop going for the life of the
                // process; IsBackground lets the process exit anyway.
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the new thread has published its context.
            return context.Task.Result;
        }

        /// <summary>
        /// Legt jre.zip, helpdesk.zip, einen Updater und die versions.json dazu auf den Server.
        /// </summary>
        private void Serve(string jreVersion, int helpdeskVersion)
        {
            files["/" + id + "-jre.zip"] = Zip("java/release", Encoding.ASCII.GetBytes("JAVA_VERSION=\"" + jreVersion + "\""));
            files["/" + id + "-helpdesk.zip"] = Zip("version.dat", new byte[] { 0, 0, 0, (byte)helpdeskVersion });
            files["/" + id + "-updater.exe"] = Encoding.ASCII.GetBytes("updater " + id);
            // Must come after the three files above, because Entry hashes their bytes from the
            // dictionary.
            files["/versions.json"] = Encoding.UTF8.GetBytes("{\"jre\": {" + Entry("jre.zip", jreVersion)
                + "}, \"helpdesk\": {" + Entry("helpdesk.zip", helpdeskVersion.ToString())
                + "}, \"updater\": {" + Entry("updater.exe", "1") + "}}");
        }

        private string Entry(string name, string version)
        {
            byte[] data = files["/" + id + "-" + name];
            // Lowercase hex without separators, 32 characters for the 16-byte MD5.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLower();
            return "\"version\": \"" + version + "\", \"url\": \"" + url + "/" + id + "-" + name + "\", \"hash-md5\": \"" + md5 + "\", \"size\": " + data.Length;
        }

        private static byte[] Zip(string name, byte[] content)
        {
            var stream = new MemoryStream();
            // leaveOpen is true so that disposing the archive writes its directory while the
            // MemoryStream stays readable for ToArray afterwards.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry(name).Open())
                entry.Write(content, 0, content.Length);
            return stream.ToArray();
        }

        private string Local(string path)
        {
            // Forward-slash paths such as "java/release" are passed through to Path.Combine as
            // they are.
            return Path.Combine(Config.HelpdeskBasePath, path);
        }

        private void Write(string path, byte[] content)
        {
            // Creates the parent folder first so that WriteAllBytes does not fail on a fresh temp
            // tree.
            Directory.CreateDirectory(Path.GetDirectoryName(Local(path)));
            File.WriteAllBytes(Local(path), content);
        }
    }
}
