using System.IO.Ports;

using VisionPickPlace.Core;
using VisionPickPlace.Services;
using VisionPickPlace.Controls;
using VisionPickPlace.Models;
using VisionPickPlace.Localization;

using MvCamCtrl.NET;

using OpenCvSharp;
using OpenCvSharp.Blob;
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
