using System.IO.Ports;

using OpenCvSharp;


namespace VisionPickPlace;

public partial class MainForm
{
}
