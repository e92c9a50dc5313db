/*
 * Hosts a native rendering engine from mblib.dll inside a WinForms control. Load and Reload stop
 * the engine, pass it a UTF-8 URL and restart it together with a WinForms timer. Each tick polls
 * MBL_update, reports error changes and jump requests through MyEvent, and on a redraw paints the
 * engine into an off-screen bitmap that OnPaint copies to the screen. Mouse and key input reaches
 * the engine only while that timer runs, so Start must have been called. Several native calls are
 * gated on the library version number.
 */
using System;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Management;

namespace AutomationBrowser
{
  /// <summary>
  /// None of the native calls take an engine handle, so the only per-control state kept here is
  /// isInitialized, resizeBitmap, isMousePressed, lastErrorCode, the bitmap and m_MBP.
  /// </summary>
  class MicroBrowser : Control
  {
    public const string mblib_name = "mblib.dll";
    /// <summary>
    /// Every import below uses this convention, so it must match the way mblib.dll exports its
    /// functions.
    /// </summary>
    public const CallingConvention CallingConv = CallingConvention.Cdecl;
    
    /// <summary>
    /// Text arguments are byte arrays encoded by the wrappers: UTF-8 everywhere except
    /// MBL_setSimulateKey, which gets ASCII. A null string is passed as a null array.
    /// </summary>
    internal static class NativeMethods {
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_init                 (int flags);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_start                (); // may called when stopped only
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_stop                 ();
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_getLibVersion        (); // like 101
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_paint                (IntPtr hdc, int width, int height);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_mouseDown            (int x, int y);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_mouseUp              (int x, int y);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setURL              (byte[] href);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_close                ();
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setWndHandle         (IntPtr hWnd);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_onBeginDrawing       (); // call this on the beginning on WM_PAINT
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_onEndDrawing         (); // call this on the ending on WM_PAINT
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setKeyChar           (int keyUpDown, int wChar);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setKeyEvent          (int keyUpDown, byte[] sEvent);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_write                (byte[] varName, byte[] value, int type);
      /// <summary>
      /// Callers pass a 256-byte buffer and that size. A negative result is treated as failure, and
      /// the text is taken up to the first zero byte.
      /// </summary>
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_read                 (byte[] varName, byte[] value, int valMaxSize, int type);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_viewJump            (byte[] teqName);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_urlJump             (byte[] sURL);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setSimulateKey       (byte[] simulateKey);
      /// <summary>
      /// m_MBP is passed by reference and updated in place. The return value is one of the UPD_
      /// codes that OnTimerTick switches on.
      /// </summary>
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_update               (ref T_MBUpdParam pMBP);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setStartProcessDir    (byte[] sDir);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_uninit               ();  // returns isMiniBrowserReConstructable
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static int    MBL_mouseDrag            (int x, int y);
      /// <summary>
      /// Takes back the same pointer that MBL_update left in m_MBP.pURL.
      /// </summary>
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_confirmUrlJump       (IntPtr pURL); 
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_onSize               (int width, int height);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_resume               (); // second resume
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setAutoScale          (int flag); // to auto scale all csses: px, font-size_max96px
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setCredentials        (byte[] username, byte[] password, int isProxy);
      [DllImport (mblib_name, CallingConvention = CallingConv)] internal extern static void   MBL_setCookie             (byte[] cookie, byte[] path);
    }

    public delegate void MicroBrowserEventHandler(object sender, MicroBrowserEventArgs e);

    /// <summary>
    /// Two shapes share this class. Error reports use the one-argument constructor, leaving Message
    /// null and Event 0. Jump reports carry the UPD_ code in Event and the URL or view name in
    /// Message, with ErrorCode 0.
    /// </summary>
    public class MicroBrowserEventArgs : EventArgs
    {
      public MicroBrowserEventArgs(int upd, string message) {
        Message = message;
        Event = upd;
      }
      public MicroBrowserEventArgs(int errorCode) {
        ErrorCode = errorCode;
      }
      public readonly string Message;
      public readonly int    Event;
      public readonly int    ErrorCode;
    }

    /// <summary>
    /// Raised from the timer tick on the UI thread. Subscribing changes URL jumps: with a handler,
    /// the control does not confirm the jump itself and the handler can call ConfirmUrlJump;
    /// without one, OnTimerTick confirms at once.
    /// </summary>
    public event MicroBrowserEventHandler MyEvent;
    
    private System.Windows.Forms.Timer repaintTimer;
    /// <summary>
    /// Read by Start each time it runs, so a change takes effect at the next Start. 20 ms allows up
    /// to 50 ticks a second.
    /// </summary>
    public int TimerInterval = 20;

    // MBL_update returns one of THE TYPES OF UPD.
    public struct T_MBUpdParam {               // to pass MBL_update-variables
      /// <summary>
      /// Field order and types set the memory layout the native side reads, since a struct marshals
      /// sequentially by default. The constructor sets version before any MBL_update call.
      /// </summary>
      public int   version;                    // version of this
      public int   pageWidth;                  // native page size in width
      public int   pageHeight;                 // native page size in height
      public int   scrollerX;
      public int   scrollerY;
      public int   isInitialized;              // 0: none; 2: all_cleared; 3: HTML loaded; 4: TEQ loaded
      /// <summary>
      /// GetStringFromIntPtr reads the text behind this pointer.
      /// </summary>
      public IntPtr pURL;                      // for UPD_URLJUMP, this points to URL on which cursor is put now
      public IntPtr pView;                     // for UPD_VIEWJUMP, this points to view name
      public int   error;                      // when 0, no error
      /// <summary>
      /// ByValArray with SizeConst places a 1024-byte block inline after error in the marshalled
      /// struct.
      /// </summary>
      [MarshalAs (UnmanagedType.ByValArray, SizeConst = 1024)]
      private byte[] reserved;                 // reserved to prevent hazardous memory release
    };
    /// <summary>
    /// Kept across ticks: the error comparison and ConfirmUrlJump both read the values left by the
    /// latest MBL_update.
    /// </summary>
    public T_MBUpdParam m_MBP;

    /// <summary>
    /// These are passed as the type argument of MBL_write and MBL_read to pick the store. The PPO_,
    /// CO_ and SPC_ wrappers use 1, 5 and 99.
    /// </summary>
    public const int T_PPO       = 1;
    public const int T_CONTAINER = 5;
    public const int T_SPECIAL_VAR = 99;

    /// <summary>
    /// SetKeyEvent sends DOWN or UP for each physical key event. SetKeyChar sends DOWN_UP once per
    /// character.
    /// </summary>
    public const int MB_KEY_NONE     = 0;
    public const int MB_KEY_DOWN     = 1;
    public const int MB_KEY_UP       = 2;
    public const int MB_KEY_DOWN_UP  = 3;

    public const int UPD_NONE            = 0;    // returns by MBL_paint and MBL_update, this means not to update view
    public const int UPD_REDRAW          = 1;    // returns by MBL_paint and MBL_update, this means to update view
    public const int UPD_RESIZE_BITMAP   = 2;    // generates in MBL_paint when due to view change
    public const int UPD_KILLME          = 9;    // to be returned by MBL_update, MBL_paint returns 0
    public const int UPD_URLJUMP         = 10;   // to be returned by MBL_update, MBL_paint returns 0
    public const int UPD_VIEWJUMP        = 11;   // to be returned by MBL_update, MBL_paint returns 0
    /// <summary>
    /// Handled like UPD_KILLME, except that EvaluationTimeIsOver is shown first.
    /// </summary>
    public const int UPD_EVALISOVER      = 13;

    public const int MB_INITIALIZED_NONE         = 0; // native page size is not available yet
    public const int MB_INITIALIZED_HEAPS_CLEARED = 1;
    public const int MB_INITIALIZED_ALL_CLEARED  = 2;
    public const int MB_INITIALIZED_HTML_LOADED  = 3;
    public const int MB_INITIALIZED_TEQ_LOADED   = 4;
    public const int MB_INITIALIZED_FIRST_REDRAW = 5; // native page size is available here
    public const int MB_INITIALIZED_LISCENCE_REQUIRED = 99;
    public const int MB_INITIALIZED_ALL_INITIALIZED = 100;

    /// <summary>
    /// Cast to int for MBL_setAutoScale, so the member order yields 0, 1 and 2.
    /// </summary>
    public enum AutoScaleMode {NO_SCALE,
                               SCALE_RATIO,
                               STRETCH};

    public string AppName               { get; set; }
    public string EvaluationTimeIsOver  { get; set; }
    public AutoScaleMode autoScaleMode { get; set; }
    public bool HandleKey { get; set; }  // whether MicroBrowser handles keyboard or not; a default of this is true
    /// <summary>
    /// Set by SetURL before the native call and reused by Reload. While it is null, Reload does
    /// nothing.
    /// </summary>
    public string sHref = null;          // current URL
    /// <summary>
    /// The last value seen in m_MBP.error. An error is reported once when the value changes to
    /// non-zero, not on every tick. A return to 0 resets it, so the same code can be reported again
    /// later.
    /// </summary>
    private int lastErrorCode = 0;

    /// <summary>
    /// Makes no native call. The timer is created disabled and only Start enables it. m_MBP.version
    /// is the only struct field set; all others start at zero.
    /// </summary>
    public MicroBrowser ()
    {
      AppName              = "MicroBrowser";
      EvaluationTimeIsOver = "Evaluation time is over!\n";
      autoScaleMode        = AutoScaleMode.NO_SCALE;
      m_MBP.version        = 14;
      HandleKey            = true;
   
      repaintTimer          = new System.Windows.Forms.Timer  {Interval = TimerInterval};
      repaintTimer.Tick += new EventHandler(OnTimerTick);
      repaintTimer.Enabled  = false;

      Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
      Dock = DockStyle.Fill;
    }

    public int GetLibVersion ()
    {
      // Not cached: each call goes to the native library, and the tick, resize, mouse-move, URL,
      // credential and cookie paths all ask again. Thresholds used here are 104 for drag, above
      // 110 for update and size, above 116 for auto scale and 118 for credentials and cookies.
      int libVersion = NativeMethods.MBL_getLibVersion (); // like 105
      
      return libVersion;

    }
    public void Load (string sHref)
    {
        // Init runs only once. Later loads stop the engine, replace the URL and restart, because
        // MBL_start may only be called while stopped.
        if (!isInitialized)
            Init ();
        Stop ();
        SetURL (sHref);
        Start ();
    }

    /// <summary>
    /// Reuses the URL stored by the last SetURL. If there is none, nothing is stopped or restarted.
    /// Unlike Load, it does not call Init.
    /// </summary>
    public void Reload ()
    {
      if (this.sHref != null) {
        Stop ();
        SetURL (this.sHref);
        Start ();
      }
    }

    /// <summary>
    /// Stores the string before encoding it, and a null URL goes to the engine as a null array. On
    /// libraries newer than 116, the auto-scale mode is sent just before the URL, so a changed
    /// autoScaleMode takes effect at the next load. Load and Reload run this between Stop and
    /// Start.
    /// </summary>
    public void SetURL (string sHref)
    {
      this.sHref = sHref;
      byte[]  b  = (sHref == null) ? null : Encoding.UTF8.GetBytes (sHref);
      if (GetLibVersion () > 116)
          NativeMethods.MBL_setAutoScale ((int)autoScaleMode);
      NativeMethods.MBL_setURL (b);
    }

    //-------------------------------------
    bool isInitialized = false;
    /// <summary>
    /// Set by OnSizeChanged and consumed by the next Redraw, which then disposes the bitmap and
    /// recreates it at the new size.
    /// </summary>
    bool resizeBitmap = false;
    /// <summary>
    /// Guarded by isInitialized, so repeated calls do nothing. Reading Handle creates the window
    /// handle if the control has none yet, and the engine is given that handle right after
    /// MBL_init.
    /// </summary>
    public void Init ()
    {
      if (!isInitialized) {
        isInitialized = true;
        NativeMethods.MBL_init (0);
        NativeMethods.MBL_setWndHandle (Handle);
      }
    }

    //-------------------------------------
    public void ParentWindowChanged()
    {
      // Sends the current handle again, but only after Init. Before Init it does nothing, because
      // Init sends the handle itself.
      if (isInitialized) {
        NativeMethods.MBL_setWndHandle (Handle);
      }
    }

    //-------------------------------------
    public void Start ()
    {
      // MBL_start runs before the timer is enabled. Input handlers use repaintTimer.Enabled as
      // their running flag, so mouse and key forwarding begins here.
      NativeMethods.MBL_start ();
      repaintTimer.Interval = TimerInterval;
      repaintTimer.Enabled  = true;
    }

    //-------------------------------------
    public void Stop ()
    {
      // The timer is disabled before MBL_stop, so no later tick calls MBL_update or MBL_paint and
      // input forwarding stops.
      repaintTimer.Enabled = false;
      NativeMethods.MBL_stop ();
    }

    //-------------------------------------
    protected override void OnHandleDestroyed (EventArgs evt)
    {
      // The engine and its repaint timer are stopped and the engine closed while the handle still
      // exists, before base processing destroys it.
      Stop ();
      NativeMethods.MBL_close ();

      base.OnHandleDestroyed (evt);
    }

    //-------------------------------------
    bool isMousePressed = false;
    /// <summary>
    /// Width and Height already hold the new size. The bitmap is replaced only at the next Redraw,
    /// and the engine is told the size only on libraries newer than 110.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      resizeBitmap = true;
      if (GetLibVersion () > 110)
          NativeMethods.MBL_onSize (Width, Height);
    }
    
    protected override void OnPaintBackground( PaintEventArgs e )
    {
      // Once a bitmap exists, background erasing is skipped and OnPaint's bitmap covers the
      // control. Before the first bitmap, the default background is painted.
      if (offScreenBitMap != null) {
      }
      else
      base.OnPaintBackground (e);
    }

    //-------------------------------------
    protected override void OnPaint (PaintEventArgs e)
    {
      // Draws the last frame Redraw produced, at the origin. Between Redraw calls the screen keeps
      // showing that frame.
      if (offScreenBitMap != null) {
        e.Graphics.DrawImage (offScreenBitMap,
          0, 0
        );
      }
      
      base.OnPaint (e);
    }

    //-------------------------------------
    protected override void OnMouseDown (MouseEventArgs e)
    {
      // Acts only while running. isMousePressed records that the engine saw this press, so the
      // matching release is forwarded only then.
      if (repaintTimer.Enabled) {
        NativeMethods.MBL_mouseDown (e.X, e.Y);
        isMousePressed = true;
      }

      base.OnMouseDown (e);
    }

    //-------------------------------------
    protected override void OnMouseUp (MouseEventArgs e)
    {
      // The flag is cleared in every case, even while stopped, so a later release without a
      // forwarded press is not sent.
      if (repaintTimer.Enabled && isMousePressed)
        NativeMethods.MBL_mouseUp (e.X, e.Y);

      isMousePressed = false;

      base.OnMouseUp (e);
    }

    //-------------------------------------
    protected override void OnMouseMove (MouseEventArgs e)
    {
      // Every move is sent as a drag whether a button is pressed or not, on libraries from 104 on.
      if (repaintTimer.Enabled && GetLibVersion () >= 104)
        NativeMethods.MBL_mouseDrag (e.X, e.Y);

      base.OnMouseMove (e);
    }

    //-------------------------------------
    protected override void OnKeyDown (KeyEventArgs e)
    {
      // KeyEvents handles only named keys. Printable characters reach the engine through
      // OnKeyPress instead.
      if (repaintTimer.Enabled && HandleKey) {
        KeyEvents (e, true);
      }

      base.OnKeyDown (e);
    }

    //-------------------------------------
    protected override void OnKeyUp (KeyEventArgs e)
    {
      if (repaintTimer.Enabled && HandleKey) {
        KeyEvents (e, false);
      }

      base.OnKeyUp (e);
    }

    //-------------------------------------
    protected override void OnKeyPress (KeyPressEventArgs e)
    {
      // The running check is inside SetKeyChar, so only HandleKey is tested here.
      if (HandleKey) {
        SetKeyChar (e.KeyChar);
      }

      base.OnKeyPress (e);
    }

    /// <summary>
    /// Null until the first Redraw with a non-empty size, and null again between a resize and the
    /// next Redraw. OnPaint and OnPaintBackground treat null as "no frame yet".
    /// </summary>
    Bitmap offScreenBitMap = null;

    /// <summary>
    /// Called from OnTimerTick. It drops the bitmap after a size change, creates one at the
    /// control's current size, clears it to BackColor and hands its HDC to MBL_paint. It then
    /// invalidates only when MBL_paint returns UPD_REDRAW, so OnPaint shows the new frame. A zero
    /// width or height leaves no bitmap and skips painting.
    /// </summary>
    private void Redraw ()
    {
      int paintResult = 0;
      if (resizeBitmap) {
        resizeBitmap = false;
        
        if (offScreenBitMap != null) {
          offScreenBitMap.Dispose();
          offScreenBitMap = null;
        }
      }
      
      if (offScreenBitMap == null) {
        if (Width > 0 && Height > 0)
          offScreenBitMap = new Bitmap(Width, Height);
      }
      
      if (offScreenBitMap == null)
         return;
       
      Graphics g = Graphics.FromImage(offScreenBitMap);
      g.Clear(this.BackColor);
      IntPtr   hdc = g.GetHdc();
      if (GetLibVersion () > MB_INITIALIZED_ALL_INITIALIZED) {
        paintResult  = NativeMethods.MBL_paint (hdc, Width, Height);
      }
      else {
        paintResult = NativeMethods.MBL_paint (hdc, Width, Height);
      }
      
      // ReleaseHdc must come before g.Dispose, and before OnPaint draws the bitmap, because the
      // Graphics stays locked while its HDC is out.
      g.ReleaseHdc(hdc);
      g.Dispose();
      
      if (paintResult == UPD_REDRAW)
        Invalidate();
    }

    /// <summary>
    /// Decodes up to the first zero byte, or the whole buffer if it has none. For example, bytes
    /// 'a','b',0,'c' give "ab".
    /// </summary>
    string GetStringFromByteArray (byte[] buffer)
    {
      int size = 0;
      while (size < buffer.Length && buffer[size] != 0)
        size++;

      return Encoding.UTF8.GetString (buffer, 0, size);
    }

    /// <summary>
    /// Copies a fixed 1024 bytes from the native pointer and then decodes up to the first zero. If
    /// those bytes contain no zero, all 1024 are decoded.
    /// </summary>
    string GetStringFromIntPtr (IntPtr ptr)
    {
      byte[] buffer = new byte[1024];
      Marshal.Copy (ptr, buffer, 0, buffer.Length);
      return GetStringFromByteArray (buffer);
    }

    /// <summary>
    /// Runs on the UI thread every TimerInterval ms while started. On libraries newer than 110, it
    /// polls MBL_update, reports error changes and then dispatches on the returned UPD_ code. Older
    /// libraries are simply repainted on each tick.
    /// </summary>
    private void OnTimerTick (object sender, EventArgs e)
    {
      if (GetLibVersion () > 110) {
        // update
        int retVal = NativeMethods.MBL_update(ref this.m_MBP);

        // Report Error, if any.
        if (m_MBP.error != lastErrorCode) {
          // For example, error values 0, 7, 7, 0, 7 over five ticks raise events on the second and
          // fifth ticks only.
          lastErrorCode = m_MBP.error;
          if (m_MBP.error != 0)
            if (MyEvent != null)
              MyEvent(this, new MicroBrowserEventArgs(m_MBP.error));
        }

        switch (retVal) {
          case UPD_REDRAW:
            // Before the engine reaches MB_INITIALIZED_FIRST_REDRAW, redraw requests are ignored
            // and the previous bitmap or the background stays on screen.
            if (m_MBP.isInitialized >= MB_INITIALIZED_FIRST_REDRAW)
              Redraw();
            break;
          // No action here: the bitmap is rebuilt only through resizeBitmap, which OnSizeChanged
          // sets.
          case UPD_RESIZE_BITMAP:
            break;
          case UPD_URLJUMP:
            String sHref = GetStringFromIntPtr(m_MBP.pURL);
            if (MyEvent != null) 
              MyEvent(this, new MicroBrowserEventArgs(retVal, sHref));
            else {
              // With no subscriber, the jump is confirmed right away. With one, confirmation is
              // left to the handler through ConfirmUrlJump, which reads m_MBP.pURL as the latest
              // tick left it.
              NativeMethods.MBL_confirmUrlJump(m_MBP.pURL);
            }
            break;
          case UPD_VIEWJUMP:
            // View jumps are only reported. No confirmation call is made in either case.
            String view = GetStringFromIntPtr(m_MBP.pView);
            if (MyEvent != null)
              MyEvent(this, new MicroBrowserEventArgs (retVal, view));
            break;
          case UPD_EVALISOVER:
            // The engine is stopped and uninitialised before the application is told to exit.
            MessageBox.Show(EvaluationTimeIsOver, AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            NativeMethods.MBL_stop();
            NativeMethods.MBL_uninit();
            Application.Exit();
            break;
          case UPD_KILLME:
            // Same shutdown as above, without the message box.
            NativeMethods.MBL_stop();
            NativeMethods.MBL_uninit();
            Application.Exit();
            break;
        }
      }
      else {
        Redraw();
      }
    }

    /// <summary>
    /// Confirms using the pointer from the latest MBL_update. When called from a MyEvent handler
    /// for UPD_URLJUMP, that pointer is the URL just reported.
    /// </summary>
    public void ConfirmUrlJump()
    {
      NativeMethods.MBL_confirmUrlJump(m_MBP.pURL);
    }

    /// <summary>
    /// Unlike Load, this neither stops nor restarts the engine and does not update sHref, so Reload
    /// still goes back to the last URL set through SetURL.
    /// </summary>
    public void URL_jump (string sHref) // just jump to the URL
    {
      byte[] b = (sHref == null) ? null : System.Text.Encoding.UTF8.GetBytes (sHref);
      NativeMethods.MBL_urlJump (b);
    }

    public void View_jump (string fileName) // just jump to the HTML; by TEQ-name like local.html
    {
      byte[] b = (fileName == null) ? null : System.Text.Encoding.UTF8.GetBytes (fileName);
      NativeMethods.MBL_viewJump (b);
    }

    /// <summary>
    /// Writes into store type 1. A null name or value is passed as a null array.
    /// </summary>
    public void PPO_write (string varName, string value)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = (value   == null) ? null : System.Text.Encoding.UTF8.GetBytes (value  );
      NativeMethods.MBL_write (b1, b2, T_PPO);
    }

    /// <summary>
    /// Any non-negative result counts as success, and the text is cut at the first zero byte in the
    /// 256-byte buffer. For example, a buffer holding "42" followed by zeros gives "42". A negative
    /// result gives null.
    /// </summary>
    public string PPO_read (string varName)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = new byte[256];
      int strSize = NativeMethods.MBL_read (b1, b2, 256, T_PPO);

      if (strSize >= 0) {
        int len = b2.TakeWhile(b => b != 0).Count();
        string value = Encoding.UTF8.GetString (b2, 0, len);
        return value;
      }
      return null;
    }

    /// <summary>
    /// Same as PPO_write, but targets store type 5.
    /// </summary>
    public void CO_write (string varName, string value)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = (value   == null) ? null : System.Text.Encoding.UTF8.GetBytes (value  );
      NativeMethods.MBL_write (b1, b2, T_CONTAINER);
    }

    /// <summary>
    /// Same as PPO_read, with store type 5.
    /// </summary>
    public string CO_read (string varName)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = new byte[256];
      int strSize = NativeMethods.MBL_read (b1, b2, 256, T_CONTAINER);

      if (strSize >= 0) {
        int len = b2.TakeWhile(b => b != 0).Count();
        string value = Encoding.UTF8.GetString (b2, 0, len);
        return value;
      }
      return null;
    }

    /// <summary>
    /// Uses no instance state, so it is static and can be called without a control. It works like
    /// PPO_read with store type 99.
    /// </summary>
    public static string SPC_read (string varName)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = new byte[256];
      int strSize = NativeMethods.MBL_read (b1, b2, 256, T_SPECIAL_VAR);

      if (strSize >= 0) {
        int len = b2.TakeWhile(b => b != 0).Count();
        string value = Encoding.UTF8.GetString (b2, 0, len);
        return value;
      }
      return null;
    }

    /// <summary>
    /// Static counterpart of PPO_write, for store type 99.
    /// </summary>
    public static void SPC_write (string varName, string value)
    {
      byte[] b1 = (varName == null) ? null : System.Text.Encoding.UTF8.GetBytes (varName);
      byte[] b2 = (value   == null) ? null : System.Text.Encoding.UTF8.GetBytes (value  );
      NativeMethods.MBL_write (b1, b2, T_SPECIAL_VAR);
    }

    /// <summary>
    /// Encoded as ASCII, unlike the other strings, so characters outside ASCII become '?'.
    /// </summary>
    public void SetSimKey(string simKey) {
      byte[] b = (simKey == null) ? null : System.Text.Encoding.ASCII.GetBytes(simKey);
      NativeMethods.MBL_setSimulateKey(b);
    }

    /// <summary>
    /// A null event name is passed as a null array.
    /// </summary>
    public void SetKeyEvent (string sEvent, bool isDown)
    {
      byte[] b = (sEvent == null) ? null : System.Text.Encoding.UTF8.GetBytes (sEvent);
      NativeMethods.MBL_setKeyEvent (isDown ? MB_KEY_DOWN : MB_KEY_UP, b);
    }

    public void SetKeyChar (char wChar)
    {
      // Like the other input, characters go to the engine only while the repaint timer runs.
      if (!repaintTimer.Enabled)
        return;
      if (wChar == '\b' || wChar == 0x1b || wChar == '\r') // backspace, escape and return are sent as key events
        return;
      // The character is sent as its UTF-16 code unit, for example 'a' as 97. DOWN_UP is used
      // because KeyPress carries no separate release.
      NativeMethods.MBL_setKeyChar (MB_KEY_DOWN_UP, wChar);
    }

    /// <summary>
    /// Maps named keys to text names and prefixes modifiers in a fixed order, SHIFT- then CTRL-.
    /// For example, pressing Ctrl+Shift+F5 sends "SHIFT-CTRL-FKEY_5" with MB_KEY_DOWN. Alt
    /// combinations and keys outside the table send nothing. Enter, Escape and Backspace are
    /// handled here, which is why SetKeyChar drops their characters.
    /// </summary>
    public void KeyEvents (KeyEventArgs e, bool isDown)
    {
      string modifier;

      string key = null;
      if (!repaintTimer.Enabled)
        return;

      if (e.Alt)
        return;
      switch (e.KeyCode) {
        case Keys.F1    : key = "FKEY_1";    break;
        case Keys.F2    : key = "FKEY_2";    break;
        case Keys.F3    : key = "FKEY_3";    break;
        case Keys.F4    : key = "FKEY_4";    break;
        case Keys.F5    : key = "FKEY_5";    break;
        case Keys.F6    : key = "FKEY_6";    break;
        case Keys.F7    : key = "FKEY_7";    break;
        case Keys.F8    : key = "FKEY_8";    break;
        case Keys.F9    : key = "FKEY_9";    break;
        case Keys.F10   : key = "FKEY_10";   break;
        case Keys.F11   : key = "FKEY_11";   break;
        case Keys.F12   : key = "FKEY_12";   break;
        case Keys.Up    : key = "UP";        break;
        case Keys.Down  : key = "DOWN";      break;
        case Keys.Left  : key = "LEFT";      break;
        case Keys.Right : key = "RIGHT";     break;
        case Keys.Prior : key = "PG_UP";     break;
        case Keys.Next  : key = "PG_DOWN";   break;
        case Keys.Home  : key = "HOME";      break;
        case Keys.End   : key = "END";       break;
        case Keys.Delete: key = "DELETE";    break;
        case Keys.Insert: key = "INSERT";    break;
        case Keys.NumLock      : key = "NUMLOCK";  break;
        case Keys.Scroll       : key = "SCROLL";   break;
        case Keys.Snapshot     : key = "SNAPSHOT"; break;
        case Keys.Print        : key = "PRINT";    break;
        case Keys.Help         : key = "HELP";     break;
        case Keys.Pause        : key = "PAUSE";    break;
        case Keys.Capital      : key = "CAPITAL";  break;
        case Keys.LWin         : key = "LWIN";     break;
        case Keys.RWin         : key = "RWIN";     break;
        case Keys.Apps         : key = "APPS";     break;
        case Keys.Return       : key = "ENTER";    break;
        case Keys.Escape       : key = "ESC";      break;
        case Keys.Back         : key = "BS";       break;
        case Keys.Tab          : key = "TAB";      break;
        case Keys.VolumeMute   : key = "VolumeMute"; break;
        case Keys.VolumeDown   : key = "VolumeDown"; break;
        case Keys.VolumeUp     : key = "VolumeUp";   break;
        case Keys.LaunchApplication1: key = "LaunchApplication1"; break;
        case Keys.LaunchApplication2   : key = "LaunchApplication2";    break;
        case Keys.BrowserHome   : key = "BrowserHome";    break;
        case Keys.BrowserBack   : key = "BrowserBack";    break;
        case Keys.BrowserForward   : key = "BrowserForward";    break;
        case Keys.BrowserStop   : key = "BrowserStop";    break;
        case Keys.BrowserSearch : key = "BrowserSearch";    break;
        case Keys.Zoom          : key = "Zoom";    break;
      }
        
      if (key != null) {
        modifier = e.Shift ? "SHIFT-" : "";
        modifier += e.Control ? "CTRL-" : "";

        key = modifier + key;

        SetKeyEvent (key, isDown);
      }
    }

    /// <summary>
    /// Win32 call that fills the volume serial number and, when buffers are given, the volume name
    /// and file-system name.
    /// </summary>
    [DllImport("Kernel32.dll")]
    private static extern bool GetVolumeInformation(
        string vol,
        StringBuilder name,
        int nameSize,
        out UInt32 serialNum,
        out UInt32 maxNameLen,
        out UInt32 flags,
        StringBuilder fileSysName,
        int fileSysNameSize);

    /// <summary>
    /// strDriveLetter is passed as-is as the root path, for example "C:\\" with the trailing
    /// backslash the API expects. Only the serial number is requested: both name buffers are null
    /// with size 0.
    /// </summary>
    public static UInt32 GetVolumeSerial(string strDriveLetter)
    {
      UInt32 serNum = 0;
      UInt32 maxCompLen;
      UInt32 flags;
      bool retVal = GetVolumeInformation(strDriveLetter, null, 0, out serNum, out maxCompLen, out flags, null, 0);

      return serNum;
    }

    /// <summary>
    /// Does nothing on libraries before 118. isProxy is sent as 1 or 0, and null strings go as null
    /// arrays.
    /// </summary>
    public void SetCredentials (String username, String password, bool isProxy) {
      if (GetLibVersion () >= 118) {
        byte[] b1 = (username == null) ? null : System.Text.Encoding.UTF8.GetBytes (username);
        byte[] b2 = (password == null) ? null : System.Text.Encoding.UTF8.GetBytes (password);
        NativeMethods.MBL_setCredentials (b1, b2, isProxy ? 1 : 0);
      }
    }
    /// <summary>
    /// Does nothing on libraries before 118. Cookie and path are sent as UTF-8, and null strings go
    /// as null arrays.
    /// </summary>
    public void SetCookie (string cookie, string path) {
      if (GetLibVersion () >= 118) {
        byte[] b1 = (cookie == null) ? null : System.Text.Encoding.UTF8.GetBytes (cookie);
        byte[] b2 = (path == null) ? null : System.Text.Encoding.UTF8.GetBytes (path);
        NativeMethods.MBL_setCookie (b1, b2);
      }
    }
  }
}
