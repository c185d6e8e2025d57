using System.IO.Ports;



using OpenCvSharp;
using OpenCvSharp.Dnn;
using OpenCvSharp.Flann;
using OpenCvSharp.ML;
using OpenCvSharp.Internal;
using OpenCvSharp.Internal.Vectors;
using OpenCvSharp.XFeatures2D;

using static OpenCvSharp.Internal.NativeMethods;

namespace VisionPickPlace;

partial class MainForm
{
}
