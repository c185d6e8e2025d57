using System.Windows.Forms;

namespace VisionPickPlace;

partial class MainForm
{
}
