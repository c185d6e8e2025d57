using System.Buffers.Binary;
using System.Drawing;
using System.IO.Ports;
using System.Text.Json;
using System.Windows.Forms;



using OpenCvSharp;
using OpenCvSharp.Dnn;
using OpenCvSharp.Flann;
using OpenCvSharp.ML;
using OpenCvSharp.Internal;
using OpenCvSharp.Internal.Vectors;
using OpenCvSharp.XFeatures2D;

using static OpenCvSharp.Internal.NativeMethods;
using Cv2 = OpenCvSharp.Cv2;
using Point = OpenCvSharp.Point;
using Rect = OpenCvSharp.Rect;

namespace VisionPickPlace;

public partial class MainForm
{
}
