/*
 * Main sends vendor assembly lookups to the vendor folder and holds a named mutex. It then runs a
 * silent driver install, refuses a second window, or hands off to Run. Run either checks the
 * package, runs gallery or smoke-test modes that record exceptions in error.txt, renders a preview
 * image, or opens the normal window, real or simulated.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

namespace BuddyUpdater {
    static class Program {
        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        [STAThread]
        static int Main(string[] args) {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Assemblies the runtime cannot find are loaded from vendor\<simple name>.dll.
            // Returning null leaves the failure to the runtime.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
                string path = Path.Combine(root, "vendor", new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            bool fresh;
            // The mutex is held for the whole process. fresh is false when another process already
            // created it.
            using (var instanceGuard = new Mutex(true, @"Local\BuddyUsbCUpdater", out fresh)) {
                // The driver install is checked before the single-instance test, so it still runs
                // while a window holds the mutex. Any failure returns 1 without a message.
                if (args.Contains("--install-driver")) {
                    try { Integrity.Check(root); return WindowsDevices.InstallDriver(root); }
                    catch { return 1; }
                }
                if (!fresh) { MessageBox.Show("Buddy Updater is already open. Finish that update before starting another.", "Buddy Updater"); return 1; }
                try { return Run(args, root); }
                catch (Exception e) { MessageBox.Show(e.Message, "Buddy Updater", MessageBoxButtons.OK, MessageBoxIcon.Error); return 1; }
            }
        }

        /// <summary>
        /// Keeping Run out of line means its types are resolved when Run is compiled, after the
        /// AssemblyResolve handler above is attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int Run(string[] args, string root) {
            // Any integrity exception reaches Main's error box. Success returns 0 without showing
            // a window.
            if (args.Contains("--check-package")) { Integrity.Check(root); return 0; }
            SetProcessDPIAware();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length == 4 && args[0] == "--ui-gallery") {
                Directory.CreateDirectory(args[1]);
                using (var w = new MainWindow(root, true, "TX")) {
                    // Closing in finally makes Application.Run return, and the exit code reports
                    // whether the exercise threw.
                    w.Shown += (s, e) => { try { w.ExerciseGallery(args[1], args[2], args[3]); } catch (Exception ex) { File.WriteAllText(Path.Combine(args[1], "error.txt"), ex.ToString()); Environment.ExitCode = 1; } finally { w.Close(); } };
                    Application.Run(w);
                }
                return Environment.ExitCode;
            }
            if (args.Length == 4 && args[0] == "--ui-smoke-test") {
                Directory.CreateDirectory(args[1]);
                using (var w = new MainWindow(root, true, "TX")) {
                    // The async handler returns at its first await. Close runs only after the
                    // simulation finishes or fails.
                    w.Shown += async (s, e) => { try { w.SelectFiles(args[2], args[3]); await w.ExerciseSimulation(args[1]); } catch (Exception ex) { File.WriteAllText(Path.Combine(args[1], "error.txt"), ex.ToString()); Environment.ExitCode = 1; } finally { w.Close(); } };
                    Application.Run(w);
                }
                return Environment.ExitCode;
            }
            if (args.Length == 2 && args[0] == "--render-preview") {
                using (var w = new MainWindow(root, true, "TX")) {
                    w.Show(); Application.DoEvents();
                    // The bitmap matches the client area, so the saved image shows the window
                    // contents without its frame.
                    using (var image = new Bitmap(w.ClientSize.Width, w.ClientSize.Height)) { Snapshot.Draw(w, image, new Rectangle(Point.Empty, w.ClientSize)); image.Save(args[1]); }
                    w.Close();
                }
                return 0;
            }
            bool hdmiSimulation = args.Contains("--simulate-hdmi-rx");
            // "--simulate-hdmi-rx" also turns on simulation and switches the mode from "TX" to
            // "HDMI-RX".
            Application.Run(new MainWindow(root, args.Contains("--simulate") || hdmiSimulation, hdmiSimulation ? "HDMI-RX" : "TX"));
            return 0;
        }
    }
}
