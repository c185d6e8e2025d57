/*
 * Wraps one camera opened through the MVS SDK as a lazily created, process-wide singleton, with
 * one lock guarding the device handle, the flags and the cached frame. Callers open the first
 * enumerated GigE or USB device, start grabbing, and then either pull a frame synchronously or
 * start a background loop that keeps replacing the cached frame. Readers get clones of that cache.
 * Shutdown stops the loop first, then stops grabbing, closes and destroys the device in that
 * order, and drops the cache.
 */
using OpenCvSharp;
using MvCamCtrl.NET;
using System;
using System.Threading;

/// <summary>
/// Manages a single HIKROBOT industrial camera instance.
/// It owns the SDK handle, its grab handle, and latest frame cache.
/// Other modules MUST only call methods of this class.
/// </summary>
public sealed class CameraManager
{
    // ===== Singleton =====
    private static readonly Lazy<CameraManager> _instance =
        new(() => new CameraManager());

    public static CameraManager Instance => _instance.Value;

    /// <summary>
    /// GrabLoop takes this lock only while swapping the cached frame, not while waiting on the SDK,
    /// so readers are not blocked for the length of a buffer wait.
    /// </summary>
    private readonly object _lock = new();

    // ===== MVS SDK =====
    private MyCamera _camera;
    private bool _opened;
    private bool _grabbing;

    // ===== Auto grab =====
    private Thread _grabThread;
    /// <summary>
    /// GrabLoop checks this once per pass, so stopping takes effect only after the current wait of
    /// up to 100 ms.
    /// </summary>
    private bool _running;

    // ===== Latest image =====
    private Mat _latestFrame;

    private CameraManager() { }

    // ================= Public state =================

    public bool IsOpened => _opened;
    public bool IsGrabbing => _grabbing;

    /// <summary>
    /// Shows the code both as signed decimal and as its unsigned hex bit pattern, so -1 becomes "-1
    /// (0xFFFFFFFF)".
    /// </summary>
    private static string FormatMvError(int ret)
    {
        return $"{ret} (0x{(uint)ret:X8})";
    }

    // ================= Camera lifecycle =================

    public void OpenCamera()
    {
        lock (_lock)
        {
            if (_opened) return;

            // Declared outside the try so the catch block can close and destroy a device that was
            // only partly set up.
            MyCamera newCamera = null;

            try
            {
                newCamera = new MyCamera();

                MyCamera.MV_CC_DEVICE_INFO_LIST devList = new();
                int ret = MyCamera.MV_CC_EnumDevices_NET(
                    MyCamera.MV_GIGE_DEVICE | MyCamera.MV_USB_DEVICE,
                    ref devList);

                if (ret != MyCamera.MV_OK)
                {
                    throw new Exception(
                        "EnumDevices failed: " + FormatMvError(ret));
                }

                // With zero devices enumerated opening throws; otherwise only entry 0, the first
                // device found, is used.
                if (devList.nDeviceNum == 0)
                {
                    throw new Exception("未找到相机");
                }

                // Converts the unmanaged pointer of that entry into the managed device-info struct
                // that CreateDevice takes.
                MyCamera.MV_CC_DEVICE_INFO devInfo =
                    System.Runtime.InteropServices.Marshal.PtrToStructure<
                        MyCamera.MV_CC_DEVICE_INFO>(
                        devList.pDeviceInfo[0]);

                ret = newCamera.MV_CC_CreateDevice_NET(ref devInfo);
                if (ret != MyCamera.MV_OK)
                {
                    throw new Exception(
                        "CreateDevice failed: " + FormatMvError(ret));
                }

                ret = newCamera.MV_CC_OpenDevice_NET();
                if (ret != MyCamera.MV_OK)
                {
                    throw new Exception(
                        "OpenDevice failed: " + FormatMvError(ret));
                }

                // Its return code is not checked, so opening continues even if this setting is
                // rejected.
                newCamera.MV_CC_SetIntValue_NET(
                    "GevHeartbeatTimeout",
                    1000);

                // With trigger mode off the camera runs freely, so GetImageBuffer delivers frames
                // without an external trigger.
                ret = newCamera.MV_CC_SetEnumValue_NET(
                    "TriggerMode",
                    (uint)MyCamera.MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_OFF);

                if (ret != MyCamera.MV_OK)
                {
                    throw new Exception(
                        "Set TriggerMode failed: " + FormatMvError(ret));
                }

                // State is published only after every step succeeded, so a failed open leaves
                // IsOpened false and no handle stored.
                _camera = newCamera;
                _opened = true;
            }
            catch
            {
                // Cleanup failures are swallowed so that the rethrow below reports the original
                // error.
                try
                {
                    newCamera?.MV_CC_CloseDevice_NET();
                    newCamera?.MV_CC_DestroyDevice_NET();
                }
                catch
                {
                    // Swallow cleanup failures; the original exception matters.
                }

                _camera = null;
                _opened = false;
                _grabbing = false;
                throw;
            }
        }
    }

    public void StartGrabbing()
    {
        lock (_lock)
        {
            if (_camera == null || !_opened)
                throw new Exception("Camera not opened");

            if (_grabbing) return;

            int ret = _camera.MV_CC_StartGrabbing_NET();
            if (ret != MyCamera.MV_OK)
                throw new Exception("StartGrabbing failed: " + ret);

            _grabbing = true;
        }
    }

    public void StopGrabbing()
    {
        lock (_lock)
        {
            // The SDK result is ignored and the flag is cleared either way.
            if (_camera == null || !_grabbing) return;
            _camera.MV_CC_StopGrabbing_NET();
            _grabbing = false;
        }
    }

    // ================= Frame access =================

    /// <summary>
    /// Returns a CLONE of the latest frame (safe to dispose).
    /// </summary>
    public Mat GetLatestFrame()
    {
        lock (_lock)
        {
            // The clone lets the caller dispose its copy freely, because GrabLoop disposes the
            // cached Mat on every new frame; before the first frame arrives this returns null.
            return _latestFrame?.Clone();
        }
    }

    /// <summary>
    /// Manually grab one frame synchronously (blocking).
    /// Useful for debugging or one-off detection.
    /// </summary>
    public Mat GrabOneFrame()
    {
        lock (_lock)
        {
            // Not being ready, a nonzero SDK code and the 1000 ms timeout all yield null rather
            // than an exception. The lock is held for the whole wait.
            if (!_opened || !_grabbing || _camera == null)
                return null;

            MyCamera.MV_FRAME_OUT frameOut = new();
            int ret = _camera.MV_CC_GetImageBuffer_NET(ref frameOut, 1000);
            if (ret != 0) return null;

            try
            {
                int w = (int)frameOut.stFrameInfo.nWidth;
                int h = (int)frameOut.stFrameInfo.nHeight;

                // Assume MONO8
                using Mat mat = Mat.FromPixelData(h, w,
                    MatType.CV_8UC1,
                    frameOut.pBufAddr);

                // The Mat wraps the SDK buffer without copying, so the pixels must be cloned
                // before the finally block hands the buffer back.
                return mat.Clone();
            }
            finally
            {
                _camera.MV_CC_FreeImageBuffer_NET(ref frameOut);
            }
        }
    }

    // ================= Auto grab loop =================

    public void StartAutoGrab()
    {
        lock (_lock)
        {
            if (_running) return;
            _running = true;
            _grabThread = new Thread(GrabLoop);
            // As a background thread the loop does not keep the process alive on exit.
            _grabThread.IsBackground = true;
            _grabThread.Start();
        }
    }

    public void StopAutoGrab()
    {
        // Join returns once the loop next reads the cleared flag.
        _running = false;
        _grabThread?.Join();
    }

    private void GrabLoop()
    {
        while (_running)
        {
            // Polls every 10 ms until the camera is both opened and grabbing.
            if (!_opened || !_grabbing || _camera == null)
            {
                Thread.Sleep(10);
                continue;
            }

            MyCamera.MV_FRAME_OUT frameOut = new();
            int ret = _camera.MV_CC_GetImageBuffer_NET(ref frameOut, 100);
            if (ret != 0)
            {
                continue; // 只取最新帧，超时就直接下一轮
            }

            try
            {
                int w = (int)frameOut.stFrameInfo.nWidth;
                int h = (int)frameOut.stFrameInfo.nHeight;

                using Mat mat = Mat.FromPixelData(h, w,
                    MatType.CV_8UC1,
                    frameOut.pBufAddr);

                // Lock held only for the swap; the old frame is disposed before being replaced.
                lock (_lock)
                {
                    _latestFrame?.Dispose();
                    _latestFrame = mat.Clone(); // 只持有必要的一份副本
                }
            }
            finally
            {
                // Every acquired buffer goes back to the SDK, including when cloning throws.
                _camera.MV_CC_FreeImageBuffer_NET(ref frameOut);
            }
        }
    }

    // ================= Shutdown =================

    public void Shutdown()
    {
        lock (_lock)
        {
            _running = false;
        }

        // Joining outside the lock matters: GrabLoop needs the lock to store a frame, so joining
        // while holding it could deadlock.
        if (_grabThread != null && _grabThread.IsAlive)
        {
            _grabThread.Join();
        }

        // Perform final device cleanup regardless of whether the camera
        // was opened or grabbing.
        lock (_lock)
        {
            // Teardown order is stop grabbing, then close, then destroy; each step runs only if
            // the matching state is set.
            if (_camera != null && _grabbing)
            {
                _camera.MV_CC_StopGrabbing_NET();
                _grabbing = false;
            }

            if (_camera != null && _opened)
            {
                _camera.MV_CC_CloseDevice_NET();
                _opened = false;
            }

            if (_camera != null)
            {
                _camera.MV_CC_DestroyDevice_NET();
            }

            _latestFrame?.Dispose();
            _latestFrame = null;
            _camera = null;
        }
    }
}
