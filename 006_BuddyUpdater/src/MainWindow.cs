/*
 * Hosts the desktop window where a user picks two firmware files, runs the update on a worker
 * thread and shows its progress, while writing a timestamped log. Each Browse button checks its
 * file when chosen and keeps the parsed package, or the path and hash. Start reads both files
 * again and compares them, then builds an UpdateRunner over real or simulated hardware access.
 * Worker callbacks reach the window through ShowStatus, which hands each UpdateEvent to
 * ApplyStatus on the UI thread, and any failure ends in ShowError. LayoutContent places the
 * controls from 96-DPI design numbers times the device and preview scale, and decides when the
 * body and rail scroll; in simulation mode two public exercise methods walk the same window
 * through its states and save screenshots, layout dumps and a result file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BuddyUpdater
{
    /// <summary>Consumer status shell. Technical details remain in the log.</summary>
    internal sealed class MainWindow : Form
    {
        private const string UiVersion = "0.4.1";
        private const string UiRelease = "2026.11.05";
        /// <summary>
        /// ChoiceError, RefreshReady and the constructor show this text; ShowError uses its own
        /// wording, and the success path replaces it with reconnect guidance.
        /// </summary>
        private const string ResetNotice = "Updating restores factory settings and clears saved settings.\nYou’ll be prompted to unplug all cables for 10 seconds.";

        private readonly string root;
        private readonly bool simulation;
        private readonly Panel railHost, railCanvas, bodyHost, canvas;
        private readonly PictureBox logo;
        private readonly Label brandCaption, modelFooter;
        private readonly Label eyebrow, heading, detail, summary, percent, footnote;
        private readonly Label packageTarget, hexTarget, packageFile, hexFile;
        private readonly PurpleButton update, save;
        private readonly PurpleButton choosePackage, chooseHex;
        private readonly RoundedPanel packagePanel, hexPanel;
        private readonly SlimProgress progress;
        /// <summary>
        /// One entry per rail step; ApplyStatus loops over exactly five and treats Stage 5 or
        /// higher as all steps finished.
        /// </summary>
        private readonly StepItem[] steps = new StepItem[5];
        /// <summary>
        /// Log runs on both the UI thread and the update worker, and SaveLog copies the file;
        /// sharing this lock keeps a copy from catching a half-written line.
        /// </summary>
        private readonly object logLock = new object();
        private readonly string logPath;
        private readonly ToolTip tips = new ToolTip();
        /// <summary>
        /// Created on the worker inside Start and kept after the run; FormClosing reads its
        /// Critical flag and ExerciseSimulation reads Completed.
        /// </summary>
        private UpdateRunner runner;
        private FirmwarePackage selectedPackage;
        /// <summary>
        /// selectedHexHash is taken when the file is browsed and checked again in Start, so the
        /// image that is written must still match the one the user chose.
        /// </summary>
        private string selectedHex, selectedHexHash, exerciseDirectory;
        /// <summary>
        /// running changes only through SetRunning; needsPowerCycle hides the file cards in favour
        /// of enlarged restart instructions, and it also lets the window close while an update is
        /// running.
        /// </summary>
        private bool running, needsPowerCycle;
        /// <summary>
        /// Re-entrancy guard for LayoutContent, whose own bound changes fire the SizeChanged
        /// handlers that call it.
        /// </summary>
        private bool layingOut;
        private bool hasError;
        /// <summary>
        /// Last logged stage and percent; starting at -1 makes the first event of a run differ from
        /// any non-negative stage, so that event is always logged.
        /// </summary>
        private int lastStage = -1, lastPercent = -1;
        /// <summary>
        /// Simulated zoom set by PreviewScale; it multiplies with deviceScale in ScaleFactor and is
        /// the only factor UiFont applies.
        /// </summary>
        private float previewScale = 1;
        /// <summary>
        /// Monitor DPI divided by 96, read in OnHandleCreated; it stays 1 for the first layout pass
        /// in the constructor.
        /// </summary>
        private float deviceScale = 1;
        /// <summary>
        /// Makes ApplyInitialSize a one-shot, so later Shown events cannot reset a size the user
        /// has changed.
        /// </summary>
        private bool initialSizeApplied;

        /// <summary>
        /// Declared only for the title-bar call in OnHandleCreated, which catches the load failures
        /// this import can raise.
        /// </summary>
        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);

        /// <summary>
        /// Builds the whole control tree once with placeholder sizes; real geometry comes from
        /// LayoutContent, and the DPI-correct window size only after Shown.
        /// </summary>
        public MainWindow(string path, bool demo, string model = "TX")
        {
            root = path;
            simulation = demo;
            // The theme must be initialised from the root path before any font, colour or asset
            // lookup below.
            UiTheme.Initialize(root);
            Text = demo ? "Buddy Updater — Simulation" : "Buddy Updater";
            // An executable icon that cannot be extracted leaves the default icon instead of
            // stopping startup.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
            catch (ArgumentException) { }
            BackColor = UiTheme.Body;
            ForeColor = UiTheme.Text;
            Font = UiTheme.Font(10f, FontStyle.Regular);
            // WinForms auto-scaling is off because every size is scaled by hand through S; if both
            // were active, sizes would be scaled twice.
            AutoScaleMode = AutoScaleMode.None;
            // Unscaled design size; ApplyInitialSize replaces it with the DPI-scaled size once the
            // window is visible.
            ClientSize = new Size(900, 690);
            // The complete two-card update layout is intentionally larger than our fitted minimum.
            // Keep it reachable in a scrollable window rather than overlapping the file cards.
            MinimumSize = new Size(776, 620);
            StartPosition = FormStartPosition.CenterScreen;
            DoubleBuffered = true;

            string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BuddyUpdater", "Logs");
            // CreateDirectory does nothing when the folder already exists, so it can run on every
            // launch.
            Directory.CreateDirectory(logDirectory);
            // Local time to the second plus six hex characters of a new GUID keeps two launches in
            // the same second from sharing a log; simulation runs get a suffix.
            logPath = Path.Combine(logDirectory, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + (demo ? "-simulation" : "") + ".log");

            // The rail docks left and scrolls on its own; its content lives in railCanvas so the
            // canvas can be taller than the host.
            railHost = new Panel { Dock = DockStyle.Left, Width = 232, BackColor = UiTheme.Rail, AutoScroll = true };
            Controls.Add(railHost);
            railCanvas = new Panel { BackColor = UiTheme.Rail };
            railHost.Controls.Add(railCanvas);
            logo = new PictureBox { Image = UiTheme.Asset("logo-buddy.png"), SizeMode = PictureBoxSizeMode.Zoom,
                BackColor = UiTheme.Rail, AccessibleName = "Buddy" };
            railCanvas.Controls.Add(logo);
            brandCaption = LabelAt(railCanvas, "Firmware Updater", 11.5f, FontStyle.Regular, UiTheme.Muted);
            // Five captions, one per steps entry and in rail order.
            string[] labels = { "Check Connection", "Main Controller", "Video Processor", "HDBaseT", "Finish & Verify" };
            for (int i = 0; i < steps.Length; i++)
            {
                // Numbers are zero-padded, so index 0 shows "01"; only the first step starts
                // active.
                steps[i] = new StepItem { Number = (i + 1).ToString("00"), Caption = labels[i], Active = i == 0,
                    Font = UiTheme.Font(10.5f, FontStyle.Regular) };
                railCanvas.Controls.Add(steps[i]);
            }
            // The footer carries the app version from UiVersion.
            modelFooter = LabelAt(railCanvas, "USB-C TX • USB-C RX\nHDMI TX • HDMI RX\nApp " + UiVersion, 8.5f, FontStyle.Regular, UiTheme.Muted);

            bodyHost = new Panel { Dock = DockStyle.Fill, BackColor = UiTheme.Body, AutoScroll = true };
            Controls.Add(bodyHost);
            // WinForms docks controls in reverse z-order, so bringing the Fill panel to the front
            // makes it take the space the left rail leaves instead of sitting under it.
            bodyHost.BringToFront();
            canvas = new Panel { BackColor = UiTheme.Body };
            bodyHost.Controls.Add(canvas);
            eyebrow = LabelAt(canvas, "BUDDY / FIRMWARE UPDATE", 10.5f, FontStyle.Bold, UiTheme.Purple);
            heading = LabelAt(canvas, "Keep your Buddy updated.", 26f, FontStyle.Bold, UiTheme.Text);
            detail = LabelAt(canvas, "Choose the two firmware files, then connect power and this Buddy’s SERVICE USB port to your PC.", 10.5f, FontStyle.Regular, UiTheme.Muted);
            summary = LabelAt(canvas, "SELECT FIRMWARE FROM YOUR COMPUTER", 10.5f, FontStyle.Bold, UiTheme.Muted);

            // Tab indexes 0 and 1 put the two Browse buttons ahead of Update (2) and Save (3).
            packagePanel = FilePanel("MAIN + VIDEO PACKAGE (.bin)", 0, out packageFile, out choosePackage, out packageTarget);
            hexPanel = FilePanel("VS6320 / HDBaseT (.hex)", 1, out hexFile, out chooseHex, out hexTarget);
            packageTarget.Text = "Choose the matching package for this Buddy.";
            hexTarget.Text = "Choose the supplied VS6320 firmware.";
            choosePackage.Click += delegate { ChoosePackage(); };
            chooseHex.Click += delegate { ChooseHex(); };

            progress = new SlimProgress { Value = 0, AccessibleName = "Overall update progress" };
            canvas.Controls.Add(progress);
            percent = LabelAt(canvas, "Choose both firmware files to continue", 10.5f, FontStyle.Bold, UiTheme.Muted);
            footnote = LabelAt(canvas, ResetNotice, 10f, FontStyle.Regular, UiTheme.Muted);
            // Starts disabled; SetRunning and RefreshReady enable it only when both a package and
            // an image are stored.
            update = new PurpleButton {
                Text = demo ? "Run simulation" : "Update Buddy", Kind = ButtonKind.Primary,
                Enabled = false, Font = UiTheme.Font(11f, FontStyle.Bold), TabIndex = 2,
                AccessibleName = "Update Buddy"
            };
            canvas.Controls.Add(update);
            // Start catches failures from the worker and shows them through ShowError instead of
            // letting them escape this async handler.
            update.Click += async delegate { await Start(); };
            save = new PurpleButton { Text = "Save support log", Kind = ButtonKind.Link,
                Font = UiTheme.Font(10.5f, FontStyle.Regular), TabIndex = 3 };
            canvas.Controls.Add(save);
            save.Click += delegate { SaveLog(); };
            // Both hosts re-run layout on resize; LayoutContent itself changes railHost.Width and
            // the scrollbars, which fire these events again, and layingOut turns those nested
            // calls into no-ops.
            railHost.SizeChanged += delegate { LayoutContent(); };
            bodyHost.SizeChanged += delegate { LayoutContent(); };
            FormClosing += delegate(object s, FormClosingEventArgs e)
            {
                // Closing is refused while a write is running, unless the run is only waiting for
                // the user's power cycle, and always while the runner reports a critical phase.
                if ((running && !needsPowerCycle) || (runner != null && runner.Critical))
                {
                    e.Cancel = true;
                    footnote.Text = "An update is in progress. Keep this app open and the Buddy powered.";
                    LayoutContent();
                }
                else if (running) Log("App closed with final steps pending. Update is not complete.");
            };
            Shown += delegate
            {
                // The minimum-size guard above may still be active after Windows gives us the
                // screen's work area. Enforce that explicit geometry after the window is visible.
                // Do not resize while the native paint/layout tree is still being created.
                ApplyInitialSize();
                FitToWorkingArea();
                LayoutContent();
            };
            // Every log begins with the app version and mode, then the OS and runtime, before any
            // file is chosen.
            Log("Buddy Updater " + UiVersion + " | UI release " + UiRelease + " | Simulation=" + simulation);
            Log("OS " + Environment.OSVersion + " | .NET " + Environment.Version);
            // This first pass runs at deviceScale 1 because the handle does not exist yet; Shown
            // lays out again at the real scale.
            LayoutContent();
        }

        /// <summary>
        /// The DPI is read here because a Graphics needs the window handle; at 144 DPI deviceScale
        /// becomes 1.5, so S(232) gives a 348-pixel rail.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Measure/lay out in physical pixels, then describe those measurements to Windows in
            // the monitor's device-independent layout units. This handles 150% and 200% displays.
            using (Graphics graphics = Graphics.FromHwnd(Handle))
                deviceScale = graphics.DpiX / 96f;
            // The HRESULT is discarded; a system without the DLL or export keeps the default
            // frame.
            try { int dark = 1; DwmSetWindowAttribute(Handle, 20 /* immersive dark mode */, ref dark, 4); }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        /// <summary>
        /// At 150% DPI with no preview, S(900) is 1350; with a 1.25 preview on top the factor is
        /// 1.875, and S(16) gives 30.
        /// </summary>
        private float ScaleFactor { get { return deviceScale * previewScale; } }
        /// <summary>Scale a 96 DPI design measurement to the active form/canvas context.</summary>
        private int S(float value) { return (int)Math.Round(value * ScaleFactor); }
        /// <summary>Create a UI font from a design point size at the exact active context scale.</summary>
        private Font UiFont(float points, FontStyle style = FontStyle.Regular)
        {
            // Point sizes already render larger on high-DPI screens, so only the preview factor is
            // applied, not deviceScale.
            return UiTheme.Font(points * previewScale, style);
        }

        private void ApplyInitialSize()
        {
            // Shown can fire again for the same form; the flag keeps later calls from undoing a
            // user resize.
            if (initialSizeApplied) return;
            initialSizeApplied = true;
            // At 1.5 device scale the client becomes 1350 by 1035 and the minimum 1164 by 930;
            // FitToWorkingArea then trims both to the screen.
            ClientSize = new Size(S(900), S(690));
            MinimumSize = new Size(S(776), S(620));
        }

        private void FitToWorkingArea()
        {
            Rectangle area = Screen.FromControl(this).WorkingArea;
            // Leaves a 24-pixel margin but never asks for less than 640 by 500; on a 1366 by 728
            // work area the caps are 1342 by 704.
            int width = Math.Max(640, area.Width - 24);
            int height = Math.Max(500, area.Height - 24);
            // The minimum is lowered first; otherwise WinForms would push the smaller Size back up
            // to the larger minimum.
            MinimumSize = new Size(Math.Min(MinimumSize.Width, width), Math.Min(MinimumSize.Height, height));
            Size = new Size(Math.Min(Width, width), Math.Min(Height, height));
            // Recentres only an axis that spills past the work area, keeping a position that
            // already fits.
            if (Left < area.Left || Right > area.Right) Left = area.Left + (area.Width - Width) / 2;
            if (Top < area.Top || Bottom > area.Bottom) Top = area.Top + (area.Height - Height) / 2;
        }
        /// <summary>
        /// AutoSize stays off so LayoutContent owns every label's bounds; UseMnemonic off shows an
        /// ampersand in a file name as typed, and the label takes its parent's background.
        /// </summary>
        private static Label LabelAt(Control parent, string text, float size, FontStyle style, Color color)
        {
            Label label = new Label { Text = text, Font = UiTheme.Font(size, style), ForeColor = color,
                BackColor = parent.BackColor, AutoSize = false, UseMnemonic = false };
            parent.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// A card holds a caption named "caption" so LayoutFilePanel can find it by key, an
        /// ellipsised file-name label, a Browse button and a target line; the last three go back
        /// through out parameters.
        /// </summary>
        private RoundedPanel FilePanel(string title, int tab, out Label file, out PurpleButton browse, out Label target)
        {
            RoundedPanel box = new RoundedPanel { BackColor = UiTheme.Card, Radius = 13 };
            canvas.Controls.Add(box);
            Label caption = LabelAt(box, title, 10.5f, FontStyle.Bold, UiTheme.Purple);
            caption.Name = "caption";
            file = LabelAt(box, "No file selected", 9.5f, FontStyle.Regular, UiTheme.Text);
            file.AutoEllipsis = true;
            file.AccessibleName = title + " selected file";
            browse = new PurpleButton { Text = "Browse…", Kind = ButtonKind.Outline,
                Font = UiTheme.Font(10.5f, FontStyle.Regular), TabIndex = tab,
                AccessibleName = tab == 0 ? "Choose main and video package" : "Choose HDBaseT firmware" };
            box.Controls.Add(browse);
            target = LabelAt(box, "", 10f, FontStyle.Regular, UiTheme.Muted);
            return box;
        }
        /// <summary>
        /// Width is floored at 20 and height left unbounded so text wraps as it will on screen; for
        /// example, a two-line detail measured at 38 at 1x returns 41, above its 35 minimum.
        /// </summary>
        private int TextHeight(Label label, int width, int minimum)
        {
            // Size descender-inclusive text from the exact rendering font at this context scale.
            Size measured = TextRenderer.MeasureText(label.Text, label.Font,
                new Size(Math.Max(20, width), int.MaxValue),
                TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
            // TextRenderer paints to the lower row of this control height. Keep a few physical
            // pixels below the measured descender so padded Segoe UI text cannot touch the
            // following caption, selected-file row or target row at 150/200%.
            return Math.Max(minimum, measured.Height + S(3));
        }

        /// <summary>
        /// For a 600-pixel card at 1x, pad 16 and a 140 button give a 412-wide left column ending
        /// at 428; the button spans 444 to 584, and the target row starts at 73, below the button's
        /// bottom edge at 70, so it can span the full width.
        /// </summary>
        private void LayoutFilePanel(RoundedPanel panel, Label file, PurpleButton browse, Label target)
        {
            int pad = S(16), rightWidth = S(140);
            int leftWidth = Math.Max(S(120), panel.Width - rightWidth - pad * 3);
            // UNDER-TEST_V0.4.0 measured/locked heights 23 (caption), 21 (file), 24 (target) at 1x.
            panel.Controls["caption"].SetBounds(pad, S(15), leftWidth, S(23));
            file.SetBounds(pad, S(37), leftWidth, S(21));
            // Center-anchor two 42 px button rows within the measured 101 px card body.
            browse.SetBounds(panel.Width - rightWidth - pad, S(28), rightWidth, S(42));
            target.SetBounds(pad, S(73), panel.Width - pad * 2, S(24));
            // Keep the command on top unconditionally. A label overlapping the button would be clipped.
            browse.BringToFront();
        }

        /// Exercise behavior rather than merely bit-for-bit screenshot comparison: every Browse
        /// button must both stay within and cover its own painted card face at this scale.
        private void CheckBrowseLayout()
        {
            // Throws on the first visible card child whose bounds meet its Browse button, or when
            // the button is not wholly inside the card's client area; hidden children are skipped,
            // and CaptureView runs this before every screenshot.
            foreach (RoundedPanel card in new[] { packagePanel, hexPanel })
            {
                PurpleButton browse = card == packagePanel ? choosePackage : chooseHex;
                foreach (Control childControl in card.Controls)
                {
                    if (childControl == browse || !childControl.Visible) continue;
                    Rectangle bounds = childControl.Bounds;
                    if (bounds.IntersectsWith(browse.Bounds))
                        throw new Exception("A file-card label overlaps its Browse button: " + childControl.Name);
                }
                if (!card.ClientRectangle.Contains(browse.Bounds))
                    throw new Exception("A Browse button extends beyond its card.");
            }
        }

        /// <summary>Keep this one native form scrollable instead of introducing a second UI stack.</summary>
        private void LayoutContent(bool preserveScroll = false)
        {
            // Returns while the constructor is still creating controls (canvas unset) and when
            // called again from a size event this method caused.
            if (canvas == null || layingOut) return;
            layingOut = true;
            bool repeat = false;
            // AutoScrollPosition reads back as negative offsets; they are negated when restored at
            // the end, because the setter takes positive values.
            Point bodyScroll = bodyHost.AutoScrollPosition;
            Point railScroll = railHost.AutoScrollPosition;
            try
            {
                // Measure with the scrollbar configuration we want, then compensate its width.
                // This prevents renderer-dependent text measurements from flipping the decision.
                if (!preserveScroll) { bodyHost.AutoScroll = false; railHost.AutoScroll = false; }

                // Match updater-v0.3.1 / prototype-reference.html exactly: logo x39 y37 w106 h41;
                // caption y81; steps y126 pitch 56 at height 43.
                railHost.Width = S(232);
                // The rail canvas is at least 690 design units tall and grows with the host, so
                // the footer can follow the bottom edge.
                int railHeight = Math.Max(S(690), railHost.ClientSize.Height);
                railCanvas.SetBounds(0, 0, Math.Max(S(210), railHost.ClientSize.Width), railHeight);
                logo.SetBounds(S(39), S(37), S(106), S(41));
                brandCaption.SetBounds(S(39), S(81), S(175), S(25));
                for (int i = 0; i < steps.Length; i++)
                    steps[i].SetBounds(S(25), S(126 + i * 56), S(182), S(43));
                // The footer sits 70 units above the canvas bottom but never higher than 620.
                modelFooter.SetBounds(S(39), Math.Max(S(620), railHeight - S(70)), S(180), S(59));

                // The canvas never narrows below 520 units; a narrower host gets a horizontal
                // scrollbar instead.
                int width = Math.Max(S(520), bodyHost.ClientSize.Width);
                int pad = S(30);
                int available = width - pad * 2;
                // Do not mutate scaled child bounds here. Repeated os-basic layout passes below
                // intentionally scale font-height-dependent geometry exactly once per context.
                canvas.Width = width;
                eyebrow.SetBounds(pad, S(37), available, S(25));
                // At 1x the heading is at least 53 tall and ends at 132 or lower, so detail starts
                // at 165 unless a wrapped heading pushes it to the heading's bottom plus 20.
                int headingHeight = TextHeight(heading, available, S(53));
                heading.SetBounds(pad, S(79), available, headingHeight);
                // Anchor below the measured heading so a 150% 53px heading cannot overlap detail.
                int y = Math.Max(S(165), heading.Bottom + S(20));
                // Restart instructions get a 155-unit floor, and ApplyStatus also sets their font
                // to 14 points.
                int detailHeight = TextHeight(detail, available, needsPowerCycle ? S(155) : S(35));
                detail.SetBounds(pad, y, available, detailHeight);
                // Do not hard-code locked 34/120 positions: larger text and any future control geometry
                // must retain a 15 px gap from the measured actual/required bounds.
                int y2 = detail.Bottom + S(15);

                // The firmware card is replaced by the supported-model power-cycle instruction.
                packagePanel.Visible = hexPanel.Visible = summary.Visible = !needsPowerCycle;
                // 1x trace with one-line texts: detail ends at 200, summary runs 215–237, the
                // package card 247–348, the image card 368–469, and progress lands at 499.
                if (!needsPowerCycle)
                {
                    // Start card 2 below the displayed card-one file and target rows. Their
                    // labels are in os zero-flow AutoSize=False mode, so bounds are explicit.
                    summary.SetBounds(pad, y2, available, S(22));
                    y2 = summary.Bottom + S(10);
                    // 101 displayed units gives two centered 42 px controls (16 px gaps) without
                    // overlapping the adjacent target text at every DPI.
                    packagePanel.SetBounds(pad, y2, available, S(101));
                    LayoutFilePanel(packagePanel, packageFile, choosePackage, packageTarget);
                    y2 = packagePanel.Bottom + S(20);
                    hexPanel.SetBounds(pad, y2, available, S(101));
                    LayoutFilePanel(hexPanel, hexFile, chooseHex, hexTarget);
                    y2 = hexPanel.Bottom + S(30);
                }
                else
                {
                    // Keep the measured card-top position as a minimum when rendered text is short.
                    y2 = Math.Max(y2, S(496));
                }
                // In power-cycle mode a short instruction still puts progress at 496 or lower on
                // the page, close to its place when the cards are shown.
                progress.SetBounds(pad, y2, available, S(5));
                // 25 px below progress to the percent text, then 5 px to the reset note;
                // wrapped text can grow downward only.
                int overallY = progress.Bottom + S(25);
                // Continuing the 1x trace: percent runs 529–552, footnote 557–593, so the buttons
                // sit at the 610 floor and the canvas keeps its 690 minimum.
                percent.SetBounds(pad, overallY, available, TextHeight(percent, available, S(23)));
                int footHeight = TextHeight(footnote, available, S(36));
                footnote.SetBounds(pad, percent.Bottom + S(5), available, footHeight);
                int buttonY = Math.Max(S(610), footnote.Bottom + S(17));
                update.SetBounds(pad, buttonY, S(181), S(43));
                save.SetBounds(pad + S(206), buttonY, S(170), S(43));
                // Canvas height follows the buttons so the body scrollbar reaches them with a
                // 24-unit margin.
                canvas.Height = Math.Max(S(690), update.Bottom + S(24));

                if (!preserveScroll)
                {
                    // Enable scrolling only where the canvas exceeds its host; a small window can
                    // still need both axes after one is enabled.
                    bool bodyVertical = canvas.Height > bodyHost.ClientSize.Height;
                    // Judged against the client size measured with scrolling off; the second pass
                    // then refits against the real scrollbars.
                    bool bodyHorizontal = canvas.Width > bodyHost.ClientSize.Width;
                    bodyHost.AutoScroll = bodyVertical || bodyHorizontal;
                    bool railVertical = railCanvas.Height > railHost.ClientSize.Height;
                    railHost.AutoScroll = railVertical;
                    // Rebuild once after changing an axis so compensation matches real scrollbars.
                    repeat = bodyVertical || bodyHorizontal || railVertical;
                }
            }
            finally { layingOut = false; }
            // The repeat runs with preserveScroll, so it keeps the AutoScroll flags just chosen
            // and cannot trigger another repeat.
            if (repeat) LayoutContent(true);
            if (!preserveScroll)
            {
                // Restores the offsets read on entry, so a resize or status update does not jump
                // the view back to the top.
                if (bodyHost.AutoScroll) bodyHost.AutoScrollPosition = new Point(-bodyScroll.X, -bodyScroll.Y);
                if (railHost.AutoScroll) railHost.AutoScrollPosition = new Point(-railScroll.X, -railScroll.Y);
            }
        }

        /// <summary>
        /// Cancelling leaves the current selection untouched; a load failure goes to ChoiceError,
        /// which clears only the package side.
        /// </summary>
        private void ChoosePackage()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "Choose the Buddy main + video firmware package",
                    Filter = "Buddy firmware package (*.bin)|*.bin", CheckFileExists = true, Multiselect = false })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                try { SetPackage(dialog.FileName); }
                catch (Exception ex) { ChoiceError(true, dialog.FileName, ex); }
            }
        }

        private void ChooseHex()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "Choose the VS6320 HDBaseT firmware",
                    Filter = "HDBaseT firmware (*.hex)|*.hex", CheckFileExists = true, Multiselect = false })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                try { SetHex(dialog.FileName); }
                catch (Exception ex) { ChoiceError(false, dialog.FileName, ex); }
            }
        }

        /// <summary>
        /// Shows the rejected file's name with an error line but clears the stored selection, so
        /// Update stays disabled until a valid file is chosen; the other card's choice is kept. The
        /// full exception goes to the log, while the user sees only its message.
        /// </summary>
        private void ChoiceError(bool package, string path, Exception ex)
        {
            if (package) { selectedPackage = null; packageFile.Text = Path.GetFileName(path); packageTarget.Text = "Invalid package — choose another .bin file."; }
            else { selectedHex = null; hexFile.Text = Path.GetFileName(path); hexTarget.Text = "Invalid image — choose a VS6320 .hex file."; }
            hasError = true;
            // Leaving power-cycle mode makes the file cards visible again for the next pick.
            needsPowerCycle = false;
            heading.Text = "Check the firmware file";
            // The exception message is shown as written, so the loaders' messages are what the
            // user reads.
            detail.Text = ex.Message;
            summary.Text = "SELECT FIRMWARE FROM YOUR COMPUTER"; percent.Text = "Choose a valid firmware file to continue";
            progress.Value = 0; footnote.Text = ResetNotice;
            Log(ex.ToString());
            update.Enabled = false;
            ResetSteps();
            LayoutContent(); }

        /// <summary>
        /// selectedPackage is replaced only when Load returns; if Load throws, the caller's
        /// ChoiceError clears it. The SHA-256 is logged here and kept for the comparison in Start.
        /// </summary>
        private void SetPackage(string path)
        {
            selectedPackage = FirmwarePackage.Load(path);
            packageFile.Text = Path.GetFileName(selectedPackage.SourcePath);
            tips.SetToolTip(packageFile, selectedPackage.SourcePath);
            packageTarget.Text = selectedPackage.Profile.DisplayName + " • Main " + selectedPackage.MainVersion + " • Video " + selectedPackage.SubVersion;
            summary.Text = "SELECTED FOR " + selectedPackage.Profile.DisplayName.ToUpperInvariant();
            Log("Selected package: " + selectedPackage.SourcePath + " | SHA-256 " + selectedPackage.Sha256);
            RefreshReady();
        }

        private void SetHex(string path)
        {
            // The target version and hash are both computed before any field changes, so a file
            // that fails either step leaves the stored path as it was until ChoiceError clears it.
            string full = Path.GetFullPath(path);
            string target = PrivitoBackend.TargetVersion(full);
            string fileHash = Firmware.Hash(File.ReadAllBytes(full));
            selectedHex = full; selectedHexHash = fileHash;
            hexFile.Text = Path.GetFileName(full); tips.SetToolTip(hexFile, full);
            hexTarget.Text = "HDBaseT target " + target;
            Log("Selected HDBaseT: " + full + " | target " + target + " | SHA-256 " + fileHash);
            RefreshReady(); }

        private void RefreshReady()
        {
            // Ignored during an update so a selection cannot overwrite live progress text;
            // SetRunning has also disabled the Browse buttons.
            if (running) return;
            hasError = false;
            needsPowerCycle = false;
            progress.Value = 0;
            heading.Text = "Keep your Buddy updated.";
            detail.Font = UiFont(10.5f);
            detail.Text = "Connect power and this Buddy’s SERVICE USB port.\nWe’ll check the model before writing your selected files.";
            // Stays disabled until both sides hold a valid file, including after one side was
            // cleared by ChoiceError.
            update.Enabled = selectedPackage != null && selectedHex != null;
            update.Text = simulation ? "Run simulation" : "Update Buddy";
            summary.Text = selectedPackage == null ? "SELECT FIRMWARE FROM YOUR COMPUTER" :
                "SELECTED FOR " + selectedPackage.Profile.DisplayName.ToUpperInvariant();
            percent.Text = update.Enabled ? "Ready — the connected model will be checked before updating" : "Choose both firmware files to continue";
            footnote.Text = ResetNotice;
            for (int i = 0; i < steps.Length; i++) { steps[i].Active = i == 0; steps[i].Done = false; }
            LayoutContent();
        }

        /// <summary>
        /// Loads the package first, then the image; if the package throws, the image is not
        /// touched, and the exception reaches the caller instead of ChoiceError.
        /// </summary>
        public void SelectFiles(string packagePath, string hexPath)
        {
            if (running) throw new InvalidOperationException("Wait for the current update to finish.");
            SetPackage(packagePath);
            SetHex(hexPath);
        }

        private void Log(string text)
        {
            lock (logLock)
            {
                // Each line starts with a round-trip ISO 8601 timestamp that includes the UTC
                // offset; the file is opened and closed for every line, so each entry is on disk
                // once this returns.
                File.AppendAllText(logPath, DateTimeOffset.Now.ToString("o") + " " + text + Environment.NewLine);
            }
        }

        /// <summary>
        /// Called on the worker thread by UpdateRunner and driver setup; BeginInvoke queues
        /// ApplyStatus on the UI thread and returns without waiting.
        /// </summary>
        private void ShowStatus(UpdateEvent e)
        {
            if (IsDisposed || !IsHandleCreated) return;
            // The worker may outlive the close -> dispose request by a few milliseconds.
            // Marshalling after Dispose is a race; stopping that one UI update is safe.
            BeginInvoke(new Action(delegate { ApplyStatus(e); }));
        }

        /// <summary>
        /// Runs on the UI thread only, for worker events and for the gallery's staged events.
        /// </summary>
        private void ApplyStatus(UpdateEvent e)
        {
            hasError = false;
            needsPowerCycle = e.NeedsPowerCycle;
            heading.Text = e.Title;
            detail.Text = e.Detail;
            detail.Font = UiFont(needsPowerCycle ? 14f : 10.5f);
            // A restart prompt must precede automatic re-detection, but the controller may already
            // have sent verified main/video data before restarting. Keep that selected-model context.
            if (e.Model != null || selectedPackage != null)
            {
                // A model reported by the event takes priority; otherwise the selected package's
                // profile names the device being updated.
                DeviceProfile modelProfile = e.Model != null ? Bundle.Profile(e.Model) : selectedPackage.Profile;
                summary.Text = "UPDATING " + modelProfile.DisplayName.ToUpperInvariant();
            }
            // Each stage is worth 20% and the in-stage percent adds up to 20 more, capped at 99
            // until completion: stage 1 at 45% shows 29, stage 4 at 40% shows 88, stage 4 at 100%
            // is held at 99, stage 5 shows 100.
            int displayed = e.Stage >= 5 ? 100 : Math.Min(99, e.Stage * 20 + e.Percent / 5);
            progress.Value = displayed;
            percent.Text = needsPowerCycle ? "Waiting for your Buddy to restart…" : displayed + "% complete";
            for (int i = 0; i < 5; i++)
            {
                // At stage 2 the first two steps are done and the third is active; stage 5 or
                // higher marks all five done and keeps the last highlighted.
                steps[i].Active = e.Stage >= 5 ? i == 4 : i == e.Stage;
                steps[i].Done = e.Stage >= 5 ? true : i < e.Stage;
            }
            if (e.Stage >= 5 && selectedPackage != null) summary.Text = "VERIFIED " + selectedPackage.Profile.DisplayName.ToUpperInvariant();
            // The footnote tells the user whether the app will continue by itself or the cables
            // must stay connected.
            footnote.Text = needsPowerCycle ? "The final factory reset and version checks will continue automatically when the Buddy returns." :
                "Keep power and the SERVICE USB cable connected.";
            LayoutContent();
            // Logs a stage change or a crossing of a 10% bucket: 45 then 49 stay in bucket 4 and
            // log once, while 50 moves to bucket 5 and logs again.
            if (e.Stage != lastStage || (e.Percent / 10) != (lastPercent / 10))
            {
                Log("Stage " + e.Stage + " " + e.Percent + "%: " + e.Title + " - " + e.Detail);
                lastStage = e.Stage; lastPercent = e.Percent;
            }
            // During ExerciseSimulation the restart screen is captured when the simulated run
            // reaches it.
            if (simulation && exerciseDirectory != null && e.NeedsPowerCycle)
                CaptureView(Path.Combine(exerciseDirectory, "power-cycle.png"));
        }

        /// <summary>
        /// Leaves update.Enabled to the SetRunning call at the end of Start, which re-enables it
        /// when both files are still stored; the caption stays "Try again" until RefreshReady or
        /// the next run changes it.
        /// </summary>
        private void ShowError(Exception ex)
        {
            hasError = true;
            needsPowerCycle = false;
            heading.Text = "Update needs attention";
            detail.Text = ex.Message;
            detail.Font = UiFont(10.5f);
            // The tooltip keeps the full message reachable when the wrapped detail text is long.
            tips.SetToolTip(detail, ex.Message);
            summary.Text = selectedPackage == null ? "SELECT FIRMWARE FROM YOUR COMPUTER" :
                "SELECTED FOR " + selectedPackage.Profile.DisplayName.ToUpperInvariant();
            percent.Text = "Update not completed"; update.Text = "Try again";
            footnote.Text = "Save the support log before retrying. Each update restores factory settings and clears saved settings.";
            LayoutContent(); }

        /// <summary>
        /// Every lock and unlock of the three buttons goes through here; Update comes back only
        /// when both files are stored.
        /// </summary>
        private void SetRunning(bool value)
        {
            running = value;
            choosePackage.Enabled = chooseHex.Enabled = !value;
            update.Enabled = !value && selectedPackage != null && selectedHex != null;
        }

        private void ResetSteps()
        {
            for (int i = 0; i < steps.Length; i++) { steps[i].Active = i == 0; steps[i].Done = false; }
        }

        private async Task Start()
        {
            // Repeated clicks during a run, or a call without both files, do nothing.
            if (running || selectedPackage == null || selectedHex == null) return;
            SetRunning(true);
            ResetSteps();
            hasError = false;
            needsPowerCycle = false;
            update.Text = "Updating…";
            heading.Text = "Preparing your update";
            detail.Text = "Checking your selected files and the connected Buddy.";
            detail.Font = UiFont(10.5f);
            lastStage = -1; lastPercent = -1;
            progress.Value = 0;
            summary.Text = "CHECKING " + selectedPackage.Profile.DisplayName.ToUpperInvariant();
            LayoutContent();

            // Paths are copied on the UI thread before the worker starts.
            string packagePath = selectedPackage.SourcePath, hexPath = selectedHex;
            try
            {
                await Task.Run(delegate
                {
                    // The integrity check on the root runs first, so its failure stops the run
                    // before either firmware file is read.
                    Integrity.Check(root);
                    FirmwarePackage package = FirmwarePackage.Load(packagePath);
                    new PrivitoBackend().InspectImage(hexPath);
                    // Comparing the fresh load against the browse-time hash means a file edited or
                    // replaced after selection is never written.
                    if (package.Sha256 != selectedPackage.Sha256)
                        throw new IOException("The selected package has changed. Browse to the firmware files again before updating.");
                    if (Firmware.Hash(File.ReadAllBytes(hexPath)) != selectedHexHash)
                        throw new IOException("The selected HDBaseT file has changed. Browse to the firmware files again before updating.");
                    // Simulation builds the runner over simulated access objects, so no driver or
                    // serial port is used.
                    if (simulation)
                        runner = new UpdateRunner(new SimulatedAccess(package, 50), new SimulatedHdbt(150), ShowStatus, Log);
                    else
                    {
                        // Driver installation is requested only from this explicit update action.
                        WindowsDevices.EnsureDriver(root, s => ShowStatus(new UpdateEvent { Stage = 0, Title = "Setting up USB", Detail = s }));
                        // The live runner gets the same ShowStatus and Log callbacks as the
                        // simulated one, so the UI handles both paths alike.
                        runner = new UpdateRunner(new DeviceAccess(Log), new PrivitoBackend(), ShowStatus, Log);
                    }
                    // Progress comes back through ShowStatus while this call runs on the worker;
                    // when Task.Run finishes, the code below treats the run as complete.
                    runner.Run(package, hexPath, selectedHexHash);
                });
                // The heading for success comes from the final status event; only the button and
                // footnote are set here.
                update.Text = simulation ? "Run simulation again" : "Update Buddy";
                footnote.Text = simulation ? "Simulation complete. No devices or drivers were accessed." :
                    "Reconnect the normal source, CAT and display cables to test.\nEach update restores factory settings and clears saved settings.";
                LayoutContent();
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
                // Exception.ToString leaves out the Data dictionary, so each entry is logged on
                // its own line.
                foreach (System.Collections.DictionaryEntry entry in ex.Data) Log(entry.Key + ": " + entry.Value);
                ShowError(ex);
            }
            finally { SetRunning(false); }
        }

        private void SaveLog()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Diagnostic log (*.log)|*.log", FileName = Path.GetFileName(logPath) })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                // Copying under logLock keeps the worker from appending while the file is copied;
                // an existing target is overwritten after the dialog's confirmation.
                try { lock (logLock) { File.Copy(logPath, dialog.FileName, true); } }
                catch (Exception ex) { MessageBox.Show(this, ex.Message, "Save log"); }
            }
        }

        private void CaptureView(string path)
        {
            // Lays out, lets pending paint messages run, then checks the cards, so each screenshot
            // shows and tests the current state.
            LayoutContent();
            Application.DoEvents();
            CheckBrowseLayout();
            // The preview writes physical pixels first, then applies the fixed 150% guarantee.
            // Diagnostics must use the same context scales; device-independent sizes are 150%.
            File.WriteAllText(Path.ChangeExtension(path, ".layout.txt"),
                "Graphics DPI scale=" + deviceScale + "; preview scale=" + previewScale + "; DeviceDpi=" + Math.Round(deviceScale * 96) + "\r\n" +
                "Form=" + Bounds + " client=" + ClientSize + "\r\n" +
                "Host=" + bodyHost.Bounds + " client=" + bodyHost.ClientSize + " display=" + bodyHost.DisplayRectangle + "\r\n" +
                "Canvas=" + canvas.Bounds + "; VScroll=" + bodyHost.VerticalScroll.Visible + " max=" + bodyHost.VerticalScroll.Maximum + " large=" + bodyHost.VerticalScroll.LargeChange + "\r\n" +
                "Update=" + update.Bounds + "; footnote=" + footnote.Bounds);
            // The bitmap matches the window's outer size, and the form is drawn into it at its own
            // origin.
            using (Bitmap image = new Bitmap(Width, Height)) { Snapshot.Draw(this, image, new Rectangle(Point.Empty, Size)); image.Save(path); }
        }

        /// <summary>Exercises this native window against the simulated hardware and saves evidence.</summary>
        public async Task ExerciseSimulation(string directory)
        {
            // Runs only in simulation mode, so this exercise never reaches real hardware.
            if (!simulation) throw new InvalidOperationException("This test requires simulation mode.");
            Directory.CreateDirectory(directory);
            exerciseDirectory = directory;
            CaptureView(Path.Combine(directory, "ready.png"));
            // Start is awaited directly, without the button, so the run uses the files already
            // selected.
            await Start();
            // DoEvents does not pump async continuations in an off-screen Windows Forms process,
            // so wait explicitly until Task.Run has completed and marshalled the final status.
            await Task.Delay(200);
            // A passing run needs a completed runner, a re-enabled Update button and the exact
            // completion heading from the final event.
            if (runner == null || !runner.Completed || !update.Enabled || heading.Text != "Your Buddy is up to date")
                throw new Exception("The UI did not reach a complete, usable state.");
            // Every confirmed model supplies real package/target versions; never hard-code a milestone.
            if (!packageTarget.Text.Contains(selectedPackage.MainVersion) || !packageTarget.Text.Contains(selectedPackage.SubVersion) ||
                hexTarget.Text.IndexOf("HDBaseT target", StringComparison.Ordinal) < 0)
                throw new Exception("The UI displayed incorrect selected versions.");
            CaptureView(Path.Combine(directory, "complete.png"));
            File.WriteAllText(Path.Combine(directory, "result.txt"), "Dark native UI simulation passed: actual selected versions, verified completion and enabled controls; no serial or driver access.");
        }

        private void PreviewScale(float factor)
        {
            // First return any previous preview factor to primitive 1x. Then scale the primitive
            // once, preserving the component's point size while increasing pixel size/line height.
            float change = factor / previewScale;
            // Going from 1.25 to 1.5 gives a change of 1.2, so every font grows by 1.2; returning
            // to 1 gives about 0.667, undoing the earlier change.
            previewScale = factor;
            ScaleFonts(this, change);
            // Re-apply explicit bounds after each context change instead of letting nested WinForms
            // clears repeatedly multiply dimensions before the first scaled frame is drawn.
            MinimumSize = new Size(S(776), S(620));
            ClientSize = new Size(S(900), S(690));
            LayoutContent();
        }

        /// <summary>
        /// Recurses through the whole tree from the given control, replacing each font with one of
        /// the same style at the new point size.
        /// </summary>
        private static void ScaleFonts(Control control, float factor)
        {
            control.Font = UiTheme.Font(control.Font.SizeInPoints * factor, control.Font.Style);
            foreach (Control child in control.Controls) ScaleFonts(child, factor);
        }

        /// <summary>
        /// Walks one window through empty, partial, ready, invalid, updating, restart, verifying,
        /// complete and error states, throwing on the first wrong state and capturing each one.
        /// </summary>
        public void ExerciseGallery(string directory, string packagePath, string hexPath)
        {
            if (!simulation) throw new InvalidOperationException("This preview requires simulation mode.");
            Directory.CreateDirectory(directory);
            // With nothing selected, Update must start disabled.
            CaptureView(Path.Combine(directory, "00-empty.png"));
            if (update.Enabled)
                throw new Exception("Update must be disabled without files.");

            SetPackage(packagePath);
            CaptureView(Path.Combine(directory, "01-package-selected.png"));
            if (update.Enabled) throw new Exception("Both files are required.");

            SetHex(hexPath);
            CaptureView(Path.Combine(directory, "02-ready.png"));
            if (!update.Enabled || progress.Value != 0) throw new Exception("Ready state must start at zero.");

            string invalid = Path.Combine(directory, "invalid-test-package.bin");
            File.WriteAllText(invalid, "This is deliberately not firmware.");
            // The written text is not firmware, so SetPackage is expected to throw
            // InvalidDataException; returning normally fails the gallery.
            try { SetPackage(invalid); throw new Exception("Invalid firmware was accepted."); }
            catch (InvalidDataException ex) { ChoiceError(true, invalid, ex); }
            File.Delete(invalid);
            CaptureView(Path.Combine(directory, "03-invalid-file.png"));
            if (update.Enabled) throw new Exception("Invalid firmware must disable Update.");

            // Reselects both files, clearing the invalid state before the simulated run begins.
            SelectFiles(packagePath, hexPath);
            SetRunning(true);
            update.Text = "Updating…";
            ApplyStatus(new UpdateEvent { Stage = 1, Percent = 45, Title = "Updating the main controller", Detail = "Sending firmware to your Buddy" });
            CaptureView(Path.Combine(directory, "04-updating.png"));
            if (choosePackage.Enabled || chooseHex.Enabled || update.Enabled) throw new Exception("Selection must be locked during update.");
            FormClosingEventArgs closeBlocked = new FormClosingEventArgs(CloseReason.UserClosing, false);
            // The handler is called directly with synthetic arguments; at stage 1 running is set
            // and needsPowerCycle is clear, so it must cancel.
            OnFormClosing(closeBlocked);
            if (!closeBlocked.Cancel) throw new Exception("The window must not close during a running write.");

            // A stage 4 event with NeedsPowerCycle hides the file cards and shows the restart text
            // with its 155-unit minimum.
            ApplyStatus(new UpdateEvent { Stage = 4, Percent = 0, Title = "Restart power to your Buddy", NeedsPowerCycle = true,
                Detail = "Unplug ALL cables—including SERVICE USB, USB-C, HDMI, power and HDBaseT/PoC—for 10 seconds. Reconnect power, then SERVICE USB to the same PC port. We’ll continue automatically." });
            CaptureView(Path.Combine(directory, "05-power-cycle.png"));
            // The detail label must be at least as tall as its wrapped text measures, so no
            // instruction line is cut off.
            if (packagePanel.Visible || detail.Height < TextHeight(detail, detail.Width, 0)) throw new Exception("Power-cycle instructions must be fully visible.");
            ApplyStatus(new UpdateEvent { Stage = 4, Percent = 40, Title = "Finishing your update", Detail = "Restoring factory settings and checking the running firmware versions" });
            CaptureView(Path.Combine(directory, "06-verifying.png"));
            ApplyStatus(new UpdateEvent { Stage = 5, Percent = 100, Title = "Your Buddy is up to date", Detail = "All three firmware versions were confirmed. Your Buddy is ready to use." });
            SetRunning(false);
            update.Text = "Update Buddy";
            CaptureView(Path.Combine(directory, "07-complete.png"));

            // A mid-run event followed by ShowError reproduces a failure during the image
            // read-back step.
            ApplyStatus(new UpdateEvent { Stage = 3, Percent = 70, Title = "Updating HDBaseT", Detail = "Reading back HDBaseT firmware" });
            ShowError(new IOException("The Buddy did not return to its main controller service port. Unplug all its cables for 10 seconds, then reconnect power and SERVICE USB to the same PC port. Save the support log before retrying."));
            SetRunning(false);
            CaptureView(Path.Combine(directory, "08-error.png"));
            if (!update.Enabled || !choosePackage.Enabled || !hasError) throw new Exception("Failure must leave recovery controls available.");
            // Must clear the error state, the verified summary and the "Try again" caption left by
            // the previous states.
            RefreshReady();
            if (summary.Text.StartsWith("VERIFIED", StringComparison.Ordinal) || update.Text == "Try again")
                throw new Exception("Ready state retained stale result text.");

            // Captures at 125% and 150% to check that layout and text scale without overlap;
            // CaptureView's card check runs at each.
            PreviewScale(1.25f);
            CaptureView(Path.Combine(directory, "09-layout-125.png"));
            PreviewScale(1.5f);
            CaptureView(Path.Combine(directory, "10-layout-150.png"));

            PreviewScale(1f);
            // Equal horizontal and vertical pressure proves that small screens scroll rather
            // than compress the consumer text or lose the update controls.
            MinimumSize = new Size(640, 480);
            // 820 by 540 is smaller than the 1x canvas, so the body must scroll to show the Update
            // button.
            ClientSize = new Size(S(820), S(540));
            LayoutContent();
            // Scrolling the button into view gives a negative Y offset, which must survive the
            // repeat layout pass.
            bodyHost.ScrollControlIntoView(update);
            Point scrolled = bodyHost.AutoScrollPosition;
            CaptureView(Path.Combine(directory, "11-compact-scrolled.png"));
            if (!bodyHost.AutoScroll || scrolled.Y >= 0 || bodyHost.AutoScrollPosition.Y != scrolled.Y)
                throw new Exception("Compact layout must scroll and retain the viewed position.");
            // Resets the preview scale so later use of the window starts from 1x fonts and sizes.
            PreviewScale(1f);
            File.WriteAllText(Path.Combine(directory, "result.txt"),
                "Dark UI state gallery passed: empty/partial/valid/invalid files; locked write controls; full restart text; verify/success/error; simulated 125% and 150% layout/text scaling; compact scrolling and position preservation. No serial or driver access.");
        }
    }
}
