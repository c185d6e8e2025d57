// Stand-in for the HIKROBOT MVS camera SDK (.NET wrapper MvCamCtrl.Net.dll, class
// MvCamCtrl.NET.MyCamera). It provides only the members CameraManager uses. There is one USB
// camera when the image file named by the environment variable VPP_CAMERA_IMAGE exists, none
// otherwise. While grabbing it serves that image as 8-bit mono frames (MONO8, tightly packed
// width*height bytes) at about 15 frames per second.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace MvCamCtrl.NET
{
    public class MyCamera
    {
        public const int MV_OK = 0;
        public const int MV_GIGE_DEVICE = 0x00000001;
        public const int MV_USB_DEVICE = 0x00000004;

        private const int MV_E_HANDLE = unchecked((int)0x80000000);
        private const int MV_E_SUPPORT = unchecked((int)0x80000001);
        private const int MV_E_CALLORDER = unchecked((int)0x80000003);
        private const int MV_E_PARAMETER = unchecked((int)0x80000004);
        private const int MV_E_RESOURCE = unchecked((int)0x80000006);
        private const int MV_E_NODATA = unchecked((int)0x80000007);

        private const string ImageEnvironmentVariable = "VPP_CAMERA_IMAGE";
        private const int FramePeriodMs = 66;

        public enum MV_CAM_TRIGGER_MODE
        {
            MV_TRIGGER_MODE_OFF = 0,
            MV_TRIGGER_MODE_ON = 1
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_CC_DEVICE_INFO
        {
            public ushort nMajorVer;
            public ushort nMinorVer;
            public uint nMacAddrHigh;
            public uint nMacAddrLow;
            public uint nTLayerType;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_CC_DEVICE_INFO_LIST
        {
            public uint nDeviceNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public IntPtr[] pDeviceInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_FRAME_OUT_INFO_EX
        {
            /// <summary>
            /// The real SDK's frame info also carries the pixel type, frame length and more. This
            /// stub fills only width, height and frame number, so a consumer cannot read the format
            /// from the frame and must take it as MONO8.
            /// </summary>
            public ushort nWidth;
            public ushort nHeight;
            public uint nFrameNum;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MV_FRAME_OUT
        {
            public IntPtr pBufAddr;
            public MV_FRAME_OUT_INFO_EX stFrameInfo;
        }

        private static readonly object DeviceInfoLock = new object();
        private static IntPtr _deviceInfoBlock = IntPtr.Zero;

        private readonly object _sync = new object();
        private bool _created;
        private bool _opened;
        private bool _grabbing;
        private uint _triggerMode;
        private byte[] _gray;
        private int _width;
        private int _height;
        private uint _frameNum;
        private DateTime _nextFrameUtc;

        private static string ImagePath()
        {
            string path = Environment.GetEnvironmentVariable(ImageEnvironmentVariable);
            return string.IsNullOrWhiteSpace(path) ? null : Path.GetFullPath(path);
        }

        public static int MV_CC_EnumDevices_NET(uint nTLayerType, ref MV_CC_DEVICE_INFO_LIST stDevList)
        {
            stDevList.pDeviceInfo = new IntPtr[256];
            stDevList.nDeviceNum = 0;
            string path = ImagePath();
            if ((nTLayerType & MV_USB_DEVICE) == 0 || path == null || !File.Exists(path))
            {
                return MV_OK;
            }

            lock (DeviceInfoLock)
            {
                if (_deviceInfoBlock == IntPtr.Zero)
                {
                    var info = new MV_CC_DEVICE_INFO { nMajorVer = 1, nTLayerType = MV_USB_DEVICE };
                    _deviceInfoBlock = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MV_CC_DEVICE_INFO)));
                    Marshal.StructureToPtr(info, _deviceInfoBlock, false);
                }
                stDevList.pDeviceInfo[0] = _deviceInfoBlock;
            }
            stDevList.nDeviceNum = 1;
            return MV_OK;
        }

        public int MV_CC_CreateDevice_NET(ref MV_CC_DEVICE_INFO stDevInfo)
        {
            lock (_sync)
            {
                if (stDevInfo.nTLayerType != MV_USB_DEVICE) return MV_E_PARAMETER;
                _created = true;
                return MV_OK;
            }
        }

        public int MV_CC_DestroyDevice_NET()
        {
            lock (_sync)
            {
                _grabbing = false;
                _opened = false;
                _created = false;
                _gray = null;
                return MV_OK;
            }
        }

        /// <summary>
        /// Decodes the image file to 8-bit gray (ITU-R BT.601 weights).
        /// </summary>
        public int MV_CC_OpenDevice_NET()
        {
            lock (_sync)
            {
                if (!_created) return MV_E_HANDLE;
                if (_opened) return MV_E_CALLORDER;
                string path = ImagePath();
                if (path == null || !File.Exists(path)) return MV_E_RESOURCE;

                using (var source = new Bitmap(path))
                using (var bmp = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb))
                {
                    if (bmp.Width > ushort.MaxValue || bmp.Height > ushort.MaxValue) return MV_E_SUPPORT;
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(source, 0, 0, source.Width, source.Height);
                    }
                    int w = bmp.Width;
                    int h = bmp.Height;
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    try
                    {
                        var row = new byte[w * 4];
                        var gray = new byte[w * h];
                        for (int y = 0; y < h; y++)
                        {
                            Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
                            for (int x = 0; x < w; x++)
                            {
                                int b = row[x * 4], gr = row[x * 4 + 1], r = row[x * 4 + 2];
                                gray[y * w + x] = (byte)((r * 299 + gr * 587 + b * 114 + 500) / 1000);
                            }
                        }
                        _gray = gray;
                        _width = w;
                        _height = h;
                    }
                    finally
                    {
                        bmp.UnlockBits(data);
                    }
                }
                _opened = true;
                return MV_OK;
            }
        }

        public int MV_CC_CloseDevice_NET()
        {
            lock (_sync)
            {
                if (!_opened) return MV_E_CALLORDER;
                _grabbing = false;
                _opened = false;
                return MV_OK;
            }
        }

        /// <summary>
        /// Only GevHeartbeatTimeout is accepted here, and its value is ignored. The real SDK writes
        /// whatever integer feature the opened camera exposes and reports an error code only for
        /// features it lacks.
        /// </summary>
        public int MV_CC_SetIntValue_NET(string strKey, uint nValue)
        {
            lock (_sync)
            {
                if (!_opened) return MV_E_CALLORDER;
                return strKey == "GevHeartbeatTimeout" ? MV_OK : MV_E_SUPPORT;
            }
        }

        /// <summary>
        /// Only TriggerMode is known here. The real SDK writes any enumeration feature the camera
        /// has.
        /// </summary>
        public int MV_CC_SetEnumValue_NET(string strKey, uint nValue)
        {
            lock (_sync)
            {
                if (!_opened) return MV_E_CALLORDER;
                if (strKey != "TriggerMode") return MV_E_SUPPORT;
                if (nValue > (uint)MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_ON) return MV_E_PARAMETER;
                _triggerMode = nValue;
                return MV_OK;
            }
        }

        public int MV_CC_StartGrabbing_NET()
        {
            lock (_sync)
            {
                if (!_opened || _grabbing) return MV_E_CALLORDER;
                _grabbing = true;
                _nextFrameUtc = DateTime.UtcNow;
                return MV_OK;
            }
        }

        public int MV_CC_StopGrabbing_NET()
        {
            lock (_sync)
            {
                if (!_grabbing) return MV_E_CALLORDER;
                _grabbing = false;
                return MV_OK;
            }
        }

        /// <summary>
        /// Waits for the next frame slot (one every FramePeriodMs, shared by all callers). If that
        /// slot is later than nMsec, it waits nMsec and returns MV_E_NODATA. The buffer belongs to
        /// the caller until MV_CC_FreeImageBuffer_NET.
        /// </summary>
        public int MV_CC_GetImageBuffer_NET(ref MV_FRAME_OUT pFrame, int nMsec)
        {
            DateTime slot;
            byte[] gray;
            int w, h;
            uint frameNum;
            lock (_sync)
            {
                if (!_grabbing) return MV_E_CALLORDER;
                DateTime now = DateTime.UtcNow;
                slot = _nextFrameUtc > now ? _nextFrameUtc : now;
                bool triggerOff = _triggerMode == (uint)MV_CAM_TRIGGER_MODE.MV_TRIGGER_MODE_OFF;
                // With trigger mode on, this stub never delivers a frame, because it has no
                // trigger source or software-trigger command. A real camera returns a frame once a
                // trigger arrives.
                if (!triggerOff || (slot - now).TotalMilliseconds > nMsec)
                {
                    slot = DateTime.MinValue;
                    gray = null;
                    w = h = 0;
                    frameNum = 0;
                }
                else
                {
                    _nextFrameUtc = slot.AddMilliseconds(FramePeriodMs);
                    gray = _gray;
                    w = _width;
                    h = _height;
                    frameNum = ++_frameNum;
                }
            }

            if (gray == null)
            {
                Thread.Sleep(Math.Max(0, nMsec));
                return MV_E_NODATA;
            }

            int waitMs = (int)Math.Ceiling((slot - DateTime.UtcNow).TotalMilliseconds);
            if (waitMs > 0)
            {
                Thread.Sleep(waitMs);
            }

            IntPtr buffer = Marshal.AllocHGlobal(gray.Length);
            Marshal.Copy(gray, 0, buffer, gray.Length);
            pFrame.pBufAddr = buffer;
            pFrame.stFrameInfo.nWidth = (ushort)w;
            pFrame.stFrameInfo.nHeight = (ushort)h;
            pFrame.stFrameInfo.nFrameNum = frameNum;
            return MV_OK;
        }

        /// <summary>
        /// The real SDK hands the buffer back to its own pool. Here the buffer is AllocHGlobal
        /// memory that gets freed, so each frame must be freed exactly once.
        /// </summary>
        public int MV_CC_FreeImageBuffer_NET(ref MV_FRAME_OUT pFrame)
        {
            if (pFrame.pBufAddr == IntPtr.Zero) return MV_E_PARAMETER;
            Marshal.FreeHGlobal(pFrame.pBufAddr);
            pFrame.pBufAddr = IntPtr.Zero;
            return MV_OK;
        }
    }
}
