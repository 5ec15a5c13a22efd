/*
 * Shows a small dark splash window while it unpacks an embedded zip into a new per-run folder
 * under local app data. If the registry release value is too low, it first installs a bundled
 * Microsoft runtime. It then hides and runs the extracted Buddy.App.exe until that program exits.
 * Prepare does its file and process work on a thread-pool task and sends text back through Status.
 * Cleanup and Close always run at the end, and the process exit code becomes the child's code, or
 * 1 on failure.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

internal class Bootstrap
{
 [STAThread]
 static void Main(string[] args)
 {
  Application.EnableVisualStyles();Application.SetCompatibleTextRenderingDefault(false);
  // Only the 64-bit check is enforced; the Windows version named in the message is not tested.
  if(!Environment.Is64BitOperatingSystem){MessageBox.Show("This package supports Windows 10 and 11 on x64 PCs.","Buddy Updater");return;}
  Application.Run(new Loader(args));
 }
 private sealed class Loader:Form{
  private Label status;private string[] args;private string folder;
  [DllImport("dwmapi.dll",EntryPoint="DwmSetWindowAttribute")]
  private static extern int DwmSetWindowAttribute(IntPtr window,int attribute,ref int value,int size);
  /// <summary>
  /// Sets window attribute 20 to 1 once a handle exists; any failure is swallowed so the form still
  /// opens.
  /// </summary>
  protected override void OnHandleCreated(EventArgs e){base.OnHandleCreated(e);int dark=1;try{DwmSetWindowAttribute(Handle,20,ref dark,4);}catch{}}
  public Loader(string[] a){
   args=a;Text="Buddy Updater";ClientSize=new Size(500,210);AutoScaleMode=AutoScaleMode.Dpi;this.Font=new Font("Segoe UI",10);FormBorderStyle=FormBorderStyle.FixedDialog;MaximizeBox=false;MinimizeBox=false;ControlBox=false;StartPosition=FormStartPosition.CenterScreen;BackColor=Color.FromArgb(32,36,36);
   AddBrand();Controls.Add(new Label{Text="FIRMWARE UPDATER",Font=new Font("Segoe UI",8.5f,FontStyle.Bold),Left=30,Top=73,Width=440,Height=22,ForeColor=Color.FromArgb(146,153,153)});
   status=new Label{Text="Preparing your offline update package…",Font=new Font("Segoe UI",10.5f),Left=30,Top=107,Width=440,Height=49,ForeColor=Color.FromArgb(212,212,216)};Controls.Add(status);
   Controls.Add(new LoadingStrip{Left=30,Top=174,Width=440,Height=5});Shown+=async(s,e)=>await Prepare();
  }
  private void AddBrand(){
   Image logo=null;
   try{
    using(var s=Assembly.GetExecutingAssembly().GetManifestResourceStream("logo-buddy.png"))
    {
     if(s!=null)
      using(var image=Image.FromStream(s))
      {
       logo=new Bitmap(image);
      }
    }
   }catch{}
   if(logo!=null)
   {
    var picture=new PictureBox{Image=logo,Left=30,Top=23,Width=190,Height=43,SizeMode=PictureBoxSizeMode.Zoom,BackColor=Color.Transparent};
    // The bitmap is a copy made before the resource stream closes, so it lives until the picture
    // box is disposed.
    picture.Disposed+=(sender,e)=>logo.Dispose();
    Controls.Add(picture);
    return;
   }
   Controls.Add(new Panel{Left=30,Top=29,Width=4,Height=28,BackColor=Color.FromArgb(0x77,0x55,0xff)});
   Controls.Add(new Label{Text="BUDDY",Font=new Font("Segoe UI",22,FontStyle.Bold),Left=43,Top=20,Width=420,Height=46,ForeColor=Color.FromArgb(0xfa,0xfa,0xfa)});
  }
  /// <summary>
  /// BeginInvoke marshals to the UI thread, because Status is called from the Task.Run worker.
  /// </summary>
  private void Status(string s){BeginInvoke((Action)(()=>status.Text=s));}
  private async Task Prepare(){
   try{
    // A release value below 528040, or a missing key that leaves it at 0, runs the bundled
    // installer with runas. Exit codes 3010 and 1641 are reported as needing a restart, and any
    // other non-zero code aborts, so Buddy.App.exe never starts.
    folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"BuddyUpdater","Packages",Guid.NewGuid().ToString("N"));Directory.CreateDirectory(folder);await Task.Run(()=>{Extract();int release=0;using(var view=RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,RegistryView.Registry32))using(var k=view.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))if(k!=null)release=Convert.ToInt32(k.GetValue("Release",0));if(release<528040){Status("Installing the included Microsoft runtime. Approve the Windows administrator prompt.");string setup=Path.Combine(folder,"NDP48-x86-x64-AllOS-ENU.exe");using(var r=Assembly.GetExecutingAssembly().GetManifestResourceStream("net48.exe"))using(var w=File.Create(setup))r.CopyTo(w);int code;using(var p=Process.Start(new ProcessStartInfo(setup,"/q /norestart"){UseShellExecute=true,Verb="runas",WorkingDirectory=folder})){p.WaitForExit();code=p.ExitCode;}if(code==3010||code==1641)throw new Exception("Windows needs a restart to finish setup. Restart this PC, then open Buddy Updater again.");if(code!=0)throw new Exception("Microsoft runtime setup did not finish (code "+code+"). Contact support.");}});
    // Only a single argument that exactly matches one of the three switches is forwarded; anything
    // else, such as two arguments, passes an empty string.
    string passed=args.Length==1&&(args[0]=="--simulate"||args[0]=="--simulate-hdmi-rx"||args[0]=="--check-package")?args[0]:"";
    // The form is hidden rather than closed, so the message loop and the finally block keep
    // running until the child exits.
    Hide();await Task.Run(()=>{using(var app=Process.Start(new ProcessStartInfo(Path.Combine(folder,"Buddy.App.exe"),passed){UseShellExecute=false,WorkingDirectory=folder})){app.WaitForExit();Environment.ExitCode=app.ExitCode;}});
   }catch(Win32Exception ex){MessageBox.Show(ex.NativeErrorCode==1223?"Windows setup was not approved. Open Buddy Updater again and approve the administrator prompt to continue.":ex.Message,"Buddy Updater");Environment.ExitCode=1;}
   catch(Exception ex){MessageBox.Show(ex.Message,"Buddy Updater");Environment.ExitCode=1;}
   finally{Cleanup();Close();}
  }
  /// <summary>
  /// Entries with an empty Name are directories and are skipped. An entry such as ..\x.dll resolves
  /// outside folder and stops the run with an IOException.
  /// </summary>
  private void Extract(){using(var package=Assembly.GetExecutingAssembly().GetManifestResourceStream("payload.zip"))using(var zip=new ZipArchive(package,ZipArchiveMode.Read))foreach(var e in zip.Entries){if(string.IsNullOrEmpty(e.Name))continue;string p=Path.GetFullPath(Path.Combine(folder,e.FullName));if(!p.StartsWith(Path.GetFullPath(folder)+Path.DirectorySeparatorChar,StringComparison.OrdinalIgnoreCase))throw new IOException("Invalid package entry.");Directory.CreateDirectory(Path.GetDirectoryName(p));using(var input=e.Open())using(var output=File.Create(p))input.CopyTo(output);}}
  /// <summary>
  /// Deletes only a folder under the Packages root whose name has 32 characters, the length of a
  /// Guid in N format; errors are ignored so Close still runs.
  /// </summary>
  private void Cleanup(){try{string root=Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"BuddyUpdater","Packages"))+Path.DirectorySeparatorChar;if(folder!=null&&Path.GetFullPath(folder).StartsWith(root,StringComparison.OrdinalIgnoreCase)&&new DirectoryInfo(folder).Name.Length==32)Directory.Delete(folder,true);}catch{}}
 }
 private sealed class LoadingStrip : Control
 {
  private readonly Timer timer;
  private int offset=96;
  /// <summary>
  /// Every 25 ms offset grows by 5 and wraps at Width+96. With Width 440 it stays in 0..535, so the
  /// 96-pixel bar enters from x=-96 and exits past the right edge.
  /// </summary>
  public LoadingStrip(){SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);timer=new Timer{Interval=25};timer.Tick+=(s,e)=>{offset=(offset+5)%(Width+96);Invalidate();};timer.Start();}
  protected override void OnPaint(PaintEventArgs e){using(var b=new SolidBrush(Color.FromArgb(0x45,0x4d,0x4d)))e.Graphics.FillRectangle(b,ClientRectangle);using(var p=new SolidBrush(Color.FromArgb(0x77,0x55,0xff)))e.Graphics.FillRectangle(p,new Rectangle(offset-96,0,96,Height));}
  protected override void Dispose(bool disposing){if(disposing)timer.Dispose();base.Dispose(disposing);}
 }
}
