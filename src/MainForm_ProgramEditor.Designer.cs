using System.IO.Ports;

using OpenCvSharp.Blob;
using OpenCvSharp;


namespace VisionPickPlace;

public partial class MainForm
{
}
