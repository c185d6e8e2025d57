using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;



using OpenCvSharp;
using OpenCvSharp.Dnn;
using OpenCvSharp.Flann;
using OpenCvSharp.ML;
using OpenCvSharp.Internal;
using OpenCvSharp.Internal.Vectors;
using OpenCvSharp.XFeatures2D;

using static OpenCvSharp.Internal.NativeMethods;


namespace VisionPickPlace;

public partial class MainForm : Form
{
    /// <summary>
    /// Homing gets 30 s and configuration writes get 10 s, against the 2 s general command timeout.
    /// </summary>
    private const int CMD_TIMEOUT_MS = 2000;
    private const int CMD_TIMEOUT_SET_CONFIG_MS = 10000;
    private const int CMD_TIMEOUT_HOMING_MS = 30000;
    private const int ROI_OFFSET_SEND_TIMEOUT_MS = 1500;
    private const int ROI_OFFSET_RETRY_DELAY_MS = 200;
    private const byte PROGRAM_RUN_ALL_MODE_SINGLE = 0;
    private const byte PROGRAM_RUN_ALL_MODE_CONTINUOUS = 1;
    private const int ROI_OFFSET_DEBOUNCE_MS = 600;
    private const int ROI_OFFSET_MAX_WAIT_MS = 3000;
    private const byte ROI_OFFSET_RECORD_TYPE = 1;
    private const byte ROI_OFFSET_RECORD_TOTAL_COUNT = 1;
    private const int ROI_OFFSET_SIGN_X = 1;
    private const int ROI_OFFSET_SIGN_Y = 1;
    private const string ROI_NAME_PCB = "PCBROI";
    private const string ROI_NAME_MATERIAL_PREFIX = "MROI";
    private const int ROI_REQUEST_NONE_ID = 0;
    /// <summary>
    /// These carry the same numbers as DefaultAxisMaxX, DefaultAxisMaxY and DefaultAxisMaxZ further
    /// down, so the two sets go together.
    /// </summary>
    private const int AXIS_MAX_X = 31360;
    private const int AXIS_MAX_Y = 31360;
    private const int AXIS_MAX_Z = 10240;
    private bool _homeCommandInFlight;
    private int calibIdx;
    private string dataDir;
    private int latestSelectedCvCenterX;
    private int latestSelectedCvCenterY;
    private int latestRx;
    private int latestRy;
    private int latestRw;
    private int latestRh;
    private Mat latestRoiMat;
    private SerialPortManager serial;
    private const int HEARTBEAT_AXIS_BYTES = 16;
    /// <summary>
    /// The legacy axis block is 12 bytes instead of 16, which is why it has its own constant.
    /// </summary>
    private const int HEARTBEAT_AXIS_LEGACY_BYTES = 12;
    private const int HEARTBEAT_IO_WORD_BYTES = 4;
    private const int HEARTBEAT_IO_GROUP_BYTES = 8;
    /// <summary>
    /// 16 bytes is two 8-byte groups, each of two 4-byte words. Legacy payloads carry only 8 bytes
    /// of I/O.
    /// </summary>
    private const int HEARTBEAT_IO_BYTES = 16;
    private const int HEARTBEAT_IO_LEGACY_BYTES = 8;
    /// <summary>
    /// Y status starts right after the 16-byte axis block. Each I/O group is 8 bytes, so X status
    /// follows at 16 + 8 = 24.
    /// </summary>
    private const int HEARTBEAT_Y_STATUS_OFFSET = 16;
    private const int HEARTBEAT_X_STATUS_OFFSET = 24;
    /// <summary>
    /// The current layout chains its offsets. LCM info sits at 24 + 8 = 32 and is 2 bytes long, so
    /// task states start at 34. Eleven states end at 45, where the system error byte sits, and the
    /// counter follows at 46.
    /// </summary>
    private const int HEARTBEAT_LCM_INFO_OFFSET = 32;
    /// <summary>
    /// Older payloads carry LCM info at byte 14 or 15 rather than 32, which is why three offsets
    /// are kept.
    /// </summary>
    private const int HEARTBEAT_LCM_INFO_LEGACY_OFFSET = 14;
    private const int HEARTBEAT_LCM_INFO_ALT_LEGACY_OFFSET = 15;
    private const int HEARTBEAT_LCM_INFO_BYTES = 2;
    private const int HEARTBEAT_PROGRAM_TASK_STATE_OFFSET = 34;
    private const int HEARTBEAT_PROGRAM_TASK_STATE_COUNT = 11;
    private const int HEARTBEAT_LEGACY_PROGRAM_TASK_STATE_COUNT = 10;
    private const int HEARTBEAT_SYS_ERROR_OFFSET = 45;
    /// <summary>
    /// With ten task states the system error moves back one byte, to 34 + 10 = 44, so the offset
    /// and the state count go together.
    /// </summary>
    private const int HEARTBEAT_LEGACY_SYS_ERROR_OFFSET = 44;
    /// <summary>
    /// The counter takes 8 bytes from offset 46, so a payload must be at least 54 bytes long to
    /// carry it.
    /// </summary>
    private const int HEARTBEAT_COUNTER_OFFSET = 46;
    private const int HEARTBEAT_COUNTER_BYTES = 8;
    private const int MONITOR_HOME_PRECISION_AXIS_BYTES = 10;
    private const int MONITOR_STACK_ITEM_BYTES = 5;
    private const int MonitorUartTaskCount = 5;
    private const int X_IO_STATUS_COUNT = 40;
    /// <summary>
    /// 24 matches buttonY0 to buttonY23.
    /// </summary>
    private const int Y_IO_STATUS_COUNT = 24;
    private const bool IO_BIT_LSB_FIRST = true;
    private const byte IO_SWITCH_VALUE = 2;
    private const byte IO_SWITCH_CLOSE = 0;
    private const byte IO_SWITCH_OPEN = 1;
    private const byte IO_SWITCH_TOGGLE = 2;
    private const int ROI_MATERIAL_SEND_REQUIRED_X_INDEX = 10;
    private const int Y_READONLY_MAX_INDEX = 3;
    /// <summary>
    /// Same index as DefaultPickIoIndex.
    /// </summary>
    private const int VACUUM_Y_IO_INDEX = 18;
    private const string PixelPulseRatioFileName = "default_pixel_pulse_ratio.json";
    private const string DisplayNameFileName = "display.json";
    private const string ProjectDefaultFileName = "config_default.json";
    private const string LegacyProjectDefaultFileName = "project_default.json";
    private const string PointMatrixFileName = "point_matrix.json";
    private const string UiSettingsFileName = "ui_settings.json";
    private const string UiTextResourceFileName = "ui_text.json";
    private const string UiTextCustomFileName = "ui_text_custom.json";
    private const string AppFallbackVersion = "3.08";
    private const int DisplayXNameCount = 41;
    /// <summary>
    /// Eight matches buttonM0 to buttonM7.
    /// </summary>
    private const int DisplayMotorNameCount = 8;
    private const int ProgramVariableCount = 20;
    /// <summary>
    /// 255 lies outside the 0–19 range of the twenty program variables and is the largest value a
    /// byte holds, so it cannot be taken for a numbered variable.
    /// </summary>
    private const byte ProgramSystemCountVariableIndex = 255;
    private const string ProgramSystemCountVariableText = "system_count";
    /// <summary>
    /// This is bit 31 (0x80000000) of a uint. The mask below keeps the low 8 bits, so a flagged
    /// value can carry any byte-sized index, 255 included.
    /// </summary>
    private const uint ProgramPointIndexVariableFlag = 2147483648u;
    private const uint ProgramPointIndexVariableMask = 255u;
    private bool hasHeartbeatIoSnapshot;
    private byte heartbeatLcmId;
    private byte heartbeatLcState;
    private SysErrorCode heartbeatSysError;
    private SysErrorCode lastPromptedHeartbeatSysError;
    private int heartbeatCountFrom;
    private int heartbeatTotalCount;
    private int lastHeartbeatPayloadLength;
    private UiLanguage _uiLanguage;
    private bool _uiLanguageSelectionLoading;
    private bool _displayNameSelectionLoading;
    private StartupLoadProgressForm _startupLoadProgressForm;
    private bool _startupMcuLoadStarted;
    private bool _startupMcuLoadInProgress;
    private string _pendingStartupLocalLoadMessage;
    private string _lastMachinePortName;
    /// <summary>
    /// The three points run in order, 30 &lt; 35 &lt; 95, so slot progress starts inside the range
    /// reserved for program loading.
    /// </summary>
    private const int StartupLoadProgramProgressStart = 30;
    private const int StartupLoadSlotProgressStart = 35;
    private const int StartupLoadProgramProgressEnd = 95;
    private GroupBox ratioGroupBox;
    private TextBox txtRatioPixels;
    private TextBox txtRatioPulses;
    private Label lblPulsePerPixelValue;
    private bool _programUiLoading;
    private bool _programParamGridRefreshing;
    private bool _programParamTextSanitizing;
    private const uint DefaultMotorStartRateHz = 400u;
    private const uint DefaultMotorEndRateHz = 32000u;
    /// <summary>
    /// Going from the 400 Hz start rate to the 32000 Hz end rate at 320000 steps/s² takes (32000 −
    /// 400) / 320000 ≈ 0.099 s.
    /// </summary>
    private const uint DefaultMotorAccelerationStepsPerS2 = 320000u;
    private const uint DefaultArcAccelerationStepsPerS2 = 100000u;
    private const uint DefaultArcMaxRateHz = 10000u;
    private const uint DefaultAxisMaxRateX = 32000u;
    private const uint DefaultAxisMaxRateY = 32000u;
    private const uint DefaultAxisMaxRateZ = 32000u;
    private const uint DefaultAxisMaxRateR = 32000u;
    /// <summary>
    /// 9375 nm per pulse is 9.375 µm per pulse.
    /// </summary>
    private const uint DefaultPulseEquivalentNm = 9375u;
    /// <summary>
    /// Stored multiplied by 1000, so 17778 means 17.778 once divided by RAnglePulseEquivalentScale.
    /// </summary>
    private const uint DefaultRAnglePulseEquivalentX1000 = 17778u;
    private const double RAnglePulseEquivalentScale = 1000d;
    /// <summary>
    /// uint.MaxValue marks a system button with no physical input assigned, which keeps it clear of
    /// the 40 real inputs numbered 0 to 39.
    /// </summary>
    private const uint SystemButtonInputUnused = 4294967295u;
    /// <summary>
    /// Forty matches X_IO_STATUS_COUNT and the checkboxes X0 to X39.
    /// </summary>
    private const uint PhysicalXInputCount = 40u;
    private const uint PhysicalButtonTypeMomentary = 0u;
    private const uint PhysicalButtonTypeHold = 1u;
    /// <summary>
    /// Fourteen matches the fourteen system button rows, from RunResume to SingleRun. Each row has
    /// an input combo and a button-type combo.
    /// </summary>
    private const int PhysicalSystemButtonCount = 14;
    private const uint DefaultHomeSearchRateHz = 4000u;
    private const uint DefaultHomeBackoffRateHz = 2000u;
    private const uint DefaultHomeLatchRateHz = 1000u;
    private const uint DefaultResetRateHz = 4000u;
    private const bool DefaultHomeInitEnabled = true;
    private const int DefaultHomeInitX = 0;
    private const int DefaultHomeInitY = 0;
    private const int DefaultHomeInitZ = 0;
    private const int DefaultHomeInitR = 0;
    private const bool DefaultRunEndEnabled = false;
    private const int DefaultRunEndX = 0;
    private const int DefaultRunEndY = 0;
    private const int DefaultRunEndZ = 0;
    private const int DefaultRunEndR = 0;
    private const uint DefaultAxisMaxX = 31360u;
    private const uint DefaultAxisMaxY = 31360u;
    private const uint DefaultAxisMaxZ = 10240u;
    private const uint DefaultAxisMaxR = 0u;
    private const bool DefaultVisionEnabled = false;
    private const bool DefaultCncInterpolationEnabled = false;
    private const bool DefaultRAxisEnabled = false;
    private const bool DefaultRAxisLimitEnabled = false;
    private const bool DefaultAutoMultiAxisResetAfterSystemReset = false;
    private const GarriroCommPort DefaultProtocolPort = GarriroCommPort.Ttl;
    private const GarriroCommPort DefaultTracePort = GarriroCommPort.Ch340;
    /// <summary>
    /// Ellipse radii are bounded below by 10 and above by 1000000 steps, with an axis ratio of at
    /// most 10.
    /// </summary>
    private const uint MinEllipseMinorRadiusSteps = 10u;
    private const uint MaxEllipseAxisRatio = 10u;
    private const uint MaxEllipseRadiusSteps = 1000000u;
    private const string DefaultTestPrecisionAxis = "X";
    private const uint DefaultTestPrecisionPulseCount = 10000u;
    private const ushort DefaultTestPrecisionCount = 10;
    private const ushort MaxTestPrecisionCount = 100;
    private const uint DefaultPickSafeZ = 0u;
    private const uint DefaultPickIoIndex = 18u;
    private const uint DefaultPickIoOpenDelayMs = 100u;
    private const uint DefaultPickIoCloseDelayMs = 100u;
    private const int SystemProgramSlotCount = 10;
    private const int ProgramTestSlotIndex = 10;
    /// <summary>
    /// Ten system slots numbered 0 to 9, plus the test slot at index 10. The eleven radio buttons
    /// and the eleven name and status label pairs follow this count.
    /// </summary>
    private const int ProgramSlotCount = 11;
    private const byte GlobalVariableDebugReadAction = 0;
    private const byte GlobalVariableDebugWriteAction = 1;
    private const byte GlobalVariableDebugClearAction = 2;
    private const string ProgramJumpTargetCurrentRowText = "本行";
    /// <summary>
    /// Equal to uint.MaxValue, the same number SystemButtonInputUnused uses.
    /// </summary>
    private const uint ProgramJumpIfInputCurrentRowTarget = 4294967295u;
    private const uint ProgramOpFlashMagic = 1297368911u;
    private const ushort ProgramOpFlashVersion = 1;
    private const ushort ProgramOpFlashHeaderSize = 20;
    private const int ProgramOpSlotMaxImageSize = 2048;
    private const int ProgramPointTableMaxImageSize = 4096;
    /// <summary>
    /// Writes move up to 71 data bytes per chunk and reads up to 64. A full 2048-byte slot image
    /// therefore takes 29 write chunks or 32 read chunks, and a full 4096-byte point table takes 58
    /// or 64.
    /// </summary>
    private const int ProgramOpChunkDataMaxLen = 71;
    private const int ProgramOpReadChunkDataMaxLen = 64;
    /// <summary>
    /// Half of MotorPulseBaseFrequencyHz, 24000 / 2.
    /// </summary>
    private const uint ProgramRunMotorMaxSpeedHz = 12000u;
    /// <summary>
    /// False and true take the adjacent indices 60 and 61.
    /// </summary>
    private const byte ProgramValueFalseIndex = 60;
    private const byte ProgramValueTrueIndex = 61;
    private const byte ProgramCompareSourceValueIndex = 5;
    private const string ProgramRunMotorModeContinuous = "continuous";
    private const string ProgramRunMotorModeFixedPulses = "fixed_pulses";
    private const string ProgramRunMotorModeContinuousText = "连续模式";
    private const string ProgramRunMotorModeFixedPulsesText = "固定脉冲模式";
    private const string ProgramXStateCloseText = "XSTATE_CLOSE";
    private const string ProgramXStateOpenText = "XSTATE_OPEN";
    private const string ProgramJumpIfManualValueText = "手动输入";
    private const uint MotorDefaultRateHz = 4000u;
    private const uint MotorPulseBaseFrequencyHz = 24000u;
    private int _activeProgramIndex;
    private bool _programSlotSwitching;
    private bool _programTransferBusy;
    private bool _programEmergencyResetLatched;
    private bool _programRequiresSystemReset;
    private bool _programPointGridLoading;
    private bool _instructionTestGridLoading;
    private bool _captureTaskStackBaseline;
    private bool _visionEnabled;
    private MotionSystemConfigModel? _savedMotionSystemConfig;
    private bool _motionSystemUiLoading;
    private GroupBox _groupBoxGeneralMotorSettings;
    private GroupBox _groupBoxMultiAxisAuxMotorSettings;
    private DataGridView _generalMotorSettingsGrid;
    private DataGridView _multiAxisAuxMotorSettingsGrid;
    private GroupBox _groupBoxMultiAxisHomingSettings;
    private OperationPanelForm _operationPanelForm;
    private IContainer components;
    private TabControl tabMain;
    private TabPage tabpageCalib;
    private Label label1;
    private StatusStrip statusStripMain;
    private ToolStripStatusLabel tsLblStatus;
    private ToolStripStatusLabel tsLblTestPrecisionResult;
    private ToolStripStatusLabel tsLblMachineConn;
    private ToolStripStatusLabel tsLblHeartbeat;
    private ToolStripStatusLabel tsLblLcState;
    private TabPage tabpageMonitor;
    private TabPage tabSysConfig;
    private TextBox txtCalibSize;
    private TextBox txtCalibRows;
    private Label lblPickCount;
    private TextBox txtCalibCols;
    private SplitContainer splitContainer6;
    private TableLayoutPanel tableLayoutPanel1;
    private PictureBox pbCalib11;
    private PictureBox pbCalib01;
    private PictureBox pbCalib02;
    private PictureBox pbCalib03;
    private PictureBox pbCalib04;
    private PictureBox pbCalib05;
    private PictureBox pbCalib06;
    private PictureBox pbCalib07;
    private PictureBox pbCalib08;
    private PictureBox pbCalib09;
    private PictureBox pbCalib10;
    private PictureBox pbCalib12;
    private PictureBox pbCalib13;
    private PictureBox pbCalib14;
    private PictureBox pbCalib15;
    private PictureBox pbCalib16;
    private Button btnCalibClear;
    private Button btnCalibGrab;
    private Button btnCalibRun;
    private TabPage tabpageVision;
    private SplitContainer splitContainerVision;
    private SplitContainer splitContainer9;
    private TabPage MotorAcc;
    private SplitContainer splitContainer10;
    private SplitContainer splitContainer11;
    private SplitContainer splitContainer12;
    private VisionControl UserVisionControl;
    private SplitContainer splitContainer13;
    private Button btnClearMatrixToZero;
    private TabControl tabCalAffine;
    private TabPage tabpageV2W;
    private Label lblTestV2W;
    private Label lblMatrixV2W;
    private TabPage tabpageV2M;
    private Label lblTestV2M;
    private Button btnTestMatrixV2M;
    private Button btnCalMatrixV2M;
    private Label lblMatrixV2M;
    private TabPage tabpageW2M;
    private Label lblTestW2M;
    private Button btnTestMatrixW2M;
    private Button btnCalMatrixW2M;
    private Label lblMatrixW2M;
    private Button btnTestMatrix;
    private Button btnSaveAffineToFile;
    private Button btnCalAffineMatrix;
    private Button btnAddMxy;
    private Button btnAddVxy;
    private Button btnLoadAffineFromFile;
    private DataGridView dgvMatrixPoints;
    private GroupBox groupBox5;
    private Button btnLoadRoiFromFile;
    private Button btnDeleteRoi;
    private Button btnSaveRoiToFile;
    private Button btnAddRoi;
    private Jog jogVision;
    private PropertyGrid pgRoiRule;
    private Button btnEvaluateRoi;
    private GroupBox groupBox7;
    private TableLayoutPanel tableLayoutPanel4;
    private CheckBox checkBoxX0;
    private CheckBox checkBoxX31;
    private CheckBox checkBoxX30;
    private CheckBox checkBoxX29;
    private CheckBox checkBoxX28;
    private CheckBox checkBoxX27;
    private CheckBox checkBoxX26;
    private CheckBox checkBoxX25;
    private CheckBox checkBoxX24;
    private CheckBox checkBoxX23;
    private CheckBox checkBoxX22;
    private CheckBox checkBoxX21;
    private CheckBox checkBoxX20;
    private CheckBox checkBoxX19;
    private CheckBox checkBoxX18;
    private CheckBox checkBoxX17;
    private CheckBox checkBoxX16;
    private CheckBox checkBoxX15;
    private CheckBox checkBoxX14;
    private CheckBox checkBoxX13;
    private CheckBox checkBoxX12;
    private CheckBox checkBoxX11;
    private CheckBox checkBoxX10;
    private CheckBox checkBoxX9;
    private CheckBox checkBoxX8;
    private CheckBox checkBoxX7;
    private CheckBox checkBoxX6;
    private CheckBox checkBoxX5;
    private CheckBox checkBoxX4;
    private CheckBox checkBoxX3;
    private CheckBox checkBoxX2;
    private CheckBox checkBoxX1;
    private GroupBox groupBox8;
    private TableLayoutPanel tableLayoutPanel5;
    private Button buttonY23;
    private Button buttonY22;
    private Button buttonY21;
    private Button buttonY20;
    private Button buttonY19;
    private Button buttonY18;
    private Button buttonY17;
    private Button buttonY16;
    private Button buttonY15;
    private Button buttonY14;
    private Button buttonY13;
    private Button buttonY12;
    private Button buttonY11;
    private Button buttonY10;
    private Button buttonY9;
    private Button buttonY8;
    private Button buttonY7;
    private Button buttonY6;
    private Button buttonY5;
    private Button buttonY4;
    private Button buttonY3;
    private Button buttonY2;
    private Button buttonY1;
    private Button buttonY0;
    private GroupBox groupBox9;
    private TableLayoutPanel tableLayoutPanel6;
    private Button buttonM7;
    private Button buttonM6;
    private Button buttonM5;
    private Button buttonM4;
    private Button buttonM3;
    private Button buttonM2;
    private Button buttonM1;
    private Button buttonM0;
    private DataGridView dgvRoi;
    private Button btnRunToSelectedRoi;
    private Button button7;
    private GroupBox groupBox14;
    private NumericUpDown npdNumOfSAccTable;
    private TextBox txtSAccStartFreq;
    private TextBox txtSAccMaxAcc;
    private TextBox txtSAccTargetFreq;
    private Label label2;
    private Label label3;
    private Label label4;
    private Label label5;
    private TextBox txtSAccJ;
    private Label label6;
    private DataGridView dgvSAccTable;
    private Button btnGenSAccTable;
    private Button btnLoadSAccTableFromFile;
    private Button btnSaveSAccTableToFile;
    private DataGridView dgvCAccTable;
    private GroupBox groupBox15;
    private NumericUpDown numericUpDown1;
    private TextBox txtCAccFirstFreq;
    private TextBox txtCAccMaxS;
    private TextBox txtCAccTargetFreq;
    private Label label7;
    private Label label8;
    private Label label9;
    private Label label10;
    private RadioButton rdCAccNumOfTable;
    private RadioButton rdCAcc;
    private Button btnCopySAccArray;
    private Button btnCopyCAccArray;
    private Button btnLoadCAccTableFromFile;
    private Button btnSaveCAccTableToFile;
    private Button btnGenCAccTable;
    private GroupBox groupBox17;
    private GroupBox groupBox16;
    private GroupBox groupBox18;
    private RadioButton rdbtnUseCAccTable;
    private RadioButton rdbtnUseSAccTable;
    private Label label11;
    private Label label12;
    private GroupBox groupBoxCommPorts;
    private ComboBox comboTracePort;
    private ComboBox comboProtocolPort;
    private Label lblTracePort;
    private Label lblProtocolPort;
    private ComboBox comboUiLanguage;
    private Label lblUiLanguage;
    private GroupBox groupDisplayNames;
    private TreeView treeDisplayNames;
    private Label lblSelectedDisplayKeyCaption;
    private Label lblSelectedDisplayKey;
    private Label lblSelectedDisplayName;
    private TextBox txtSelectedDisplayName;
    private Button btnReloadDisplayNames;
    private Button btnSaveDisplayNames;
    private Button btnReadMotorSpeedConfig;
    private Button btnSaveMotorSpeedConfig;
    private Button btnLoadMotorSpeedConfigFromFile;
    private CheckBox checkBoxVisionEnabled;
    private GroupBox groupBoxSystemMode;
    private Button btnSwitchSystemMode;
    private RadioButton radioButtonGeneralMode;
    private RadioButton radioButtonMultiAxisInterpolationMode;
    private TabControl tabControlSystemModeSettings;
    private TabPage tabPageCommonSettings;
    private TabPage tabPageGeneralModeSettings;
    private TabPage tabPageMultiAxisModeSettings;
    private GroupBox groupBoxGeneralMotorSettings;
    private GroupBox groupBoxMultiAxisAuxMotorSettings;
    private GroupBox groupBoxInterpolationParameters;
    private GroupBox groupBoxMultiAxisHomingSettings;
    private GroupBox groupBoxSystemButtons;
    private Button lblPhysicalRunResumeButton;
    private ComboBox comboPhysicalRunResumeInput;
    private ComboBox comboPhysicalRunResumeBtnType;
    private Button lblPhysicalHardStopButton;
    private ComboBox comboPhysicalHardStopInput;
    private ComboBox comboPhysicalHardStopBtnType;
    private Button lblPhysicalSoftStopButton;
    private ComboBox comboPhysicalSoftStopInput;
    private ComboBox comboPhysicalSoftStopBtnType;
    private Button lblPhysicalHardPauseButton;
    private ComboBox comboPhysicalHardPauseInput;
    private ComboBox comboPhysicalHardPauseBtnType;
    private Button lblPhysicalSoftPauseButton;
    private ComboBox comboPhysicalSoftPauseInput;
    private ComboBox comboPhysicalSoftPauseBtnType;
    private Button lblPhysicalResumeButton;
    private ComboBox comboPhysicalResumeInput;
    private ComboBox comboPhysicalResumeBtnType;
    private Button lblPhysicalSystemResetButton;
    private ComboBox comboPhysicalSystemResetInput;
    private ComboBox comboPhysicalSystemResetBtnType;
    private Button lblPhysicalRunSoftPauseResumeButton;
    private ComboBox comboPhysicalRunSoftPauseResumeInput;
    private ComboBox comboPhysicalRunSoftPauseResumeBtnType;
    private Button lblPhysicalRunPauseResumeButton;
    private ComboBox comboPhysicalRunPauseResumeInput;
    private ComboBox comboPhysicalRunPauseResumeBtnType;
    private Button lblPhysicalHardStopResetButton;
    private ComboBox comboPhysicalHardStopResetInput;
    private ComboBox comboPhysicalHardStopResetBtnType;
    private Button lblPhysicalHardPauseResumeButton;
    private ComboBox comboPhysicalHardPauseResumeInput;
    private ComboBox comboPhysicalHardPauseResumeBtnType;
    private Button lblPhysicalMultiAxisResetButton;
    private ComboBox comboPhysicalMultiAxisResetInput;
    private ComboBox comboPhysicalMultiAxisResetBtnType;
    private Button btnSaveMotorSpeedConfigToFile;
    private CheckBox checkBoxRAxisEnabled;
    private CheckBox checkBoxRAxisLimitEnabled;
    private CheckBox checkBoxAutoMultiAxisResetAfterSystemReset;
    private Label lblVisionEnabled;
    private TextBox txtAxisMaxZ;
    private TextBox txtAxisMaxY;
    private TextBox txtAxisMaxX;
    private TextBox txtAxisMaxR;
    private Label lblAxisMax;
    private TextBox txtHomeLatchSpeed;
    private TextBox txtHomeBackoffSpeed;
    private Label lblHomeLatchSpeed;
    private Label lblHomeBackoffSpeed;
    private TextBox txtRunEndZ;
    private TextBox txtRunEndY;
    private TextBox txtRunEndX;
    private TextBox txtRunEndR;
    private CheckBox checkBoxRunEndEnabled;
    private Label lblRunEndPos;
    private TextBox txtHomeInitZ;
    private TextBox txtHomeInitY;
    private TextBox txtHomeInitX;
    private TextBox txtHomeInitR;
    private CheckBox checkBoxHomeInitEnabled;
    private Label lblHomeInitPos;
    private TextBox txtHomeSpeed;
    private Label lblHomeSpeed;
    private TextBox txtResetSpeed;
    private Label lblResetSpeed;
    private TextBox txtArcAcceleration;
    private Label lblArcAcceleration;
    private TextBox txtPulseEquivalentNm;
    private Label lblPulseEquivalent;
    private TextBox txtRAnglePulseEquivalent;
    private Label lblRAnglePulseEquivalent;
    private TextBox txtArcMaxSpeed;
    private Label lblArcMaxSpeed;
    private Label lblMotorAcceleration;
    private Label lblMotorEndRate;
    private Label lblMotorStartRate;
    private TextBox txtMotorAcceleration;
    private TextBox txtMotorEndRate;
    private TextBox txtMotorStartRate;
    private CheckBox checkBoxX32;
    private CheckBox checkBoxX33;
    private CheckBox checkBoxX34;
    private CheckBox checkBoxX35;
    private CheckBox checkBoxX36;
    private CheckBox checkBoxX37;
    private CheckBox checkBoxX38;
    private CheckBox checkBoxX39;
    private TabPage tabpageProgram;
    private GroupBox groupBoxProgramTypes;
    private Button btnProgramAddSelectedOp;
    private DataGridView dgvProgramTypes;
    private DataGridViewTextBoxColumn colProgramTypeCommand;
    private DataGridViewTextBoxColumn colProgramTypeDescription;
    private GroupBox groupBoxProgramSequence;
    private Button btnProgramSeqDown;
    private Button btnProgramSeqUp;
    private Button btnProgramSeqInsert;
    private Button btnProgramSeqDelete;
    private DataGridView dgvProgramSequence;
    private DataGridViewTextBoxColumn colProgramSeqIndex;
    private DataGridViewTextBoxColumn colProgramSeqType;
    private DataGridViewTextBoxColumn colProgramSeqLabel;
    private DataGridViewTextBoxColumn colProgramSeqSummary;
    private DataGridViewTextBoxColumn colProgramSeqSize;
    private GroupBox groupBoxProgramParams;
    private DataGridView dgvProgramParams;
    private DataGridViewTextBoxColumn colProgramParamName;
    private DataGridViewTextBoxColumn colProgramParamValue;
    private DataGridViewTextBoxColumn colProgramParamDescription;
    private GroupBox groupBoxProgramPoints;
    private Button btnProgramPointDownloadToMcu;
    private Button btnProgramPointReadFromMcu;
    private Button btnProgramPointLoadFromLocal;
    private Button btnProgramPointSelectAll;
    private Button btnProgramPointDelete;
    private Button btnProgramPointInsert;
    private Button btnProgramPointAdd;
    private DataGridView dgvProgramPoints;
    private DataGridViewTextBoxColumn colProgramPointLabel;
    private DataGridViewTextBoxColumn colProgramPointIndex;
    private DataGridViewTextBoxColumn colProgramPointX;
    private DataGridViewTextBoxColumn colProgramPointY;
    private DataGridViewTextBoxColumn colProgramPointZ;
    private DataGridViewTextBoxColumn colProgramPointR;
    private Button btnProgramDownloadToMcu;
    private Button btnProgramReadFromMcu;
    private Button btnProgramReadAllFromMcu;
    private Button btnProgramSaveToFile;
    private Button btnProgramLoadFromFile;
    private Button btnProgramSaveSlotToLocal;
    private Button btnProgramLoadSlotFromLocal;
    private GroupBox groupBoxProgramJog;
    private Jog jogProgram;
    private GroupBox groupBoxProgramPointMatrix;
    private NumericUpDown nudProgramPointCount;
    private TextBox txtProgramPointStartX;
    private TextBox txtProgramPointStartY;
    private Button btnProgramGeneratePointMatrix;
    private TextBox txtProgramPointEndX;
    private Label lblProgramPointStartY;
    private Label lblProgramPointCount;
    private Label lblProgramPointEndX;
    private Label lblProgramPointStartX;
    private TextBox txtProgramPointEndY;
    private Label lblProgramPointEndY;
    private GroupBox groupBoxProgramPointActions;
    private Button btnProgramMoveToSelectedPoint;
    private Button btnProgramRunReset;
    private Button btnProgramRunStop;
    private Button btnProgramRunPause;
    private Button btnProgramRunHardStop;
    private Button btnProgramRunSoftPause;
    private Button btnProgramRunSingle;
    private Button btnProgramSetCurrentPoint;
    private GroupBox groupBoxProgramOffsets;
    private TextBox txtProgramOffsetZ;
    private Label lblProgramOffsetZ;
    private TextBox txtProgramOffsetR;
    private Label lblProgramOffsetR;
    private Button btnProgramApplyOffsetMinus;
    private TextBox txtProgramOffsetY;
    private TextBox txtProgramOffsetX;
    private Label lblProgramOffsetX;
    private Label lblProgramOffsetY;
    private Button btnProgramApplyOffsetPlus;
    private Button btnProgramRunSingleStep;
    private Button btnSystemStart;
    private Button btnSystemHardStop;
    private Button btnSystemSoftStop;
    private Button btnSystemHardPause;
    private Button btnSystemSoftPause;
    private Button btnSystemSoftReset;
    private GroupBox groupBoxSelectProgram;
    private RadioButton rbProgram0;
    private RadioButton rbProgramTest;
    private RadioButton rbProgram9;
    private RadioButton rbProgram3;
    private RadioButton rbProgram2;
    private RadioButton rbProgram7;
    private RadioButton rbProgram8;
    private RadioButton rbProgram6;
    private RadioButton rbProgram5;
    private RadioButton rbProgram4;
    private RadioButton rbProgram1;
    private Label lblProgramSlotName0;
    private Label lblProgramSlotStatus0;
    private Label lblProgramSlotName1;
    private Label lblProgramSlotStatus1;
    private Label lblProgramSlotName2;
    private Label lblProgramSlotStatus2;
    private Label lblProgramSlotName3;
    private Label lblProgramSlotStatus3;
    private Label lblProgramSlotName4;
    private Label lblProgramSlotStatus4;
    private Label lblProgramSlotName5;
    private Label lblProgramSlotStatus5;
    private Label lblProgramSlotName6;
    private Label lblProgramSlotStatus6;
    private Label lblProgramSlotName7;
    private Label lblProgramSlotStatus7;
    private Label lblProgramSlotName8;
    private Label lblProgramSlotStatus8;
    private Label lblProgramSlotName9;
    private Label lblProgramSlotStatus9;
    private Label lblProgramSlotName10;
    private Label lblProgramSlotStatus10;
    private GroupBox groupBox1;
    private Button btnTaskPageMultiAxisReset;
    private Button btnTaskPageSystemReset;
    private Button btnOpenOperationPanel;
    private GroupBox groupBoxProgramUsage;
    private Button btnProgramUsageStatFromMcu;
    private Button btnClearSystemMonitorStats;
    private DataGridView dgvProgramUsage;
    private Label lblProgramUsageTotal;
    private GroupBox groupBoxInstructionTest;
    private Button btnInstructionTestDelete;
    private Button btnInstructionTestInsert;
    private Button btnInstructionTestUp;
    private Button btnInstructionTestDown;
    private Button btnInstructionTestRead;
    private Button btnInstructionTestDownload;
    private Button btnInstructionTestLoadLocal;
    private Button btnInstructionTestSaveLocal;
    private GroupBox groupBoxInstructionTestRun;
    private Button btnInstructionTestRun;
    private Button btnInstructionTestStep;
    private Button btnInstructionTestPause;
    private Button btnInstructionTestResume;
    private Button btnInstructionTestStop;
    private Label lblInstructionTestStatus;
    private DataGridView dgvInstructionTestSequence;
    private DataGridViewTextBoxColumn colInstructionTestSeqIndex;
    private DataGridViewTextBoxColumn colInstructionTestSeqType;
    private DataGridViewTextBoxColumn colInstructionTestSeqSummary;
    private DataGridViewTextBoxColumn colInstructionTestSeqSize;
    private GroupBox groupBoxTaskStackStats;
    private DataGridView dgvTaskStackStats;
    private GroupBox groupBoxPulseIsrStats;
    private DataGridView dgvPulseIsrStats;
    private GroupBox groupBoxGlobalVariables;
    private DataGridView dgvGlobalVariables;
    private Button btnGlobalVariablesRead;
    private Button btnGlobalVariableWrite;
    private Button btnGlobalVariablesClear;
    private Button lblPhysicalRunButton;
    private ComboBox comboPhysicalRunInput;
    private ComboBox comboRunBtnType;
    private ComboBox comboPhysicalSingleRunBtnType;
    private Button lblPhysicalSingleRunButton;
    private ComboBox comboPhysicalSingleRunInput;
}
