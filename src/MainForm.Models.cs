/*
 * Holds the program editor's parameter-grid helpers and the nested data types used for program
 * files, display names, UI language, comm-port choices and motion settings. Each row builder adds
 * a row to dgvProgramParams, locks its name cell and stores the parameter key in row.Tag. Combo
 * variants then replace the value cell with a dropdown, and editable combos also mark that cell
 * with EditableProgramComboCellTag. Parameter readers look up a row model's Parameters dictionary
 * and fall back to a default, "0" unless another is given. The file models carry default
 * FormatVersion numbers: 5 for full program files, 4 for system settings and 1 for point files.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Three interface languages, in the same order as the Zh, En and Pt text fields of
        /// UiTextEntry.
        /// </summary>
        private enum UiLanguage
        {
            Chinese,
            English,
            Portuguese
        }

        /// <summary>
        /// The name shown and the key stored can differ: row.Tag keeps the key, and the description
        /// is looked up by operation type and key, with the display name also passed along.
        /// </summary>
        private void AddProgramParamRow(string name, string value, ProgramOperationRowModel model, string parameterKey = null)
        {
            // Only a null parameterKey falls back to the name; an empty string is kept as the key.
            string effectiveKey = parameterKey ?? name;
            int rowIndex = dgvProgramParams.Rows.Add(name, value, GetProgramParameterDescription(model.Type, effectiveKey, name));
            DataGridViewRow row = dgvProgramParams.Rows[rowIndex];
            // Only the name cell is locked, so the value cell stays editable as plain text.
            row.Cells[colProgramParamName.Name].ReadOnly = true;
            row.Tag = effectiveKey;
        }

        /// <summary>
        /// Returns the new row index so callers can adjust the value cell further, as the editable
        /// variant does.
        /// </summary>
        private int AddProgramComboParamRow(string displayName, string parameterKey, string value, string[] options, ProgramOperationRowModel model)
        {
            int rowIndex = dgvProgramParams.Rows.Add(displayName, value, GetProgramParameterDescription(model.Type, parameterKey, displayName));
            DataGridViewRow row = dgvProgramParams.Rows[rowIndex];
            row.Cells[colProgramParamName.Name].ReadOnly = true;
            row.Tag = parameterKey;

            DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
            combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            combo.FlatStyle = FlatStyle.Standard;
            combo.DropDownWidth = 220;
            // A combo cell whose Value is not in its Items raises a DataError when the grid draws
            // it, so a value outside the options is appended first. For example, options {"0","1"}
            // with value "5" give items {"0","1","5"}.
            combo.Items.AddRange(options);
            if (!combo.Items.Contains(value))
            {
                combo.Items.Add(value);
            }
            combo.Value = value;
            // The row was first added with a text cell holding the value; swapping in the combo
            // cell here keeps that same value.
            row.Cells[colProgramParamValue.Name] = combo;
            return rowIndex;
        }

        /// <summary>
        /// Uses the display name as the parameter key as well.
        /// </summary>
        private int AddProgramComboParamRow(string name, string value, string[] options, ProgramOperationRowModel model)
        {
            return AddProgramComboParamRow(name, name, value, options, model);
        }

        /// <summary>
        /// The marker goes on the value cell's Tag, separate from row.Tag, which still holds the
        /// parameter key.
        /// </summary>
        private int AddProgramEditableComboParamRow(string displayName, string parameterKey, string value, string[] options, ProgramOperationRowModel model)
        {
            int rowIndex = AddProgramComboParamRow(displayName, parameterKey, value, options, model);
            dgvProgramParams.Rows[rowIndex].Cells[colProgramParamValue.Name].Tag = EditableProgramComboCellTag;
            return rowIndex;
        }

        /// <summary>
        /// Same as the keyed overload with name used as both label and key, but the row index is
        /// not returned.
        /// </summary>
        private void AddProgramEditableComboParamRow(string name, string value, string[] options, ProgramOperationRowModel model)
        {
            int rowIndex = AddProgramEditableComboParamRow(name, name, value, options, model);
            DataGridViewComboBoxCell combo = dgvProgramParams.Rows[rowIndex].Cells[colProgramParamValue.Name] as DataGridViewComboBoxCell;
            if (combo != null)
            {
                combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
            }
        }

        /// <summary>
        /// Builds the jump-target list: the current-row entry first, then every sequence row index
        /// as an invariant-culture string. With 3 sequence rows the result is
        /// [ProgramJumpTargetCurrentRowText, "0", "1", "2"].
        /// </summary>
        private string[] GetProgramJumpTargetOptions(ProgramOperationRowModel editingRow)
        {
            List<string> items = new List<string>();
            items.Add(ProgramJumpTargetCurrentRowText);
            items.AddRange(Enumerable.Range(0, dgvProgramSequence.Rows.Count).Select(i => i.ToString(CultureInfo.InvariantCulture)));
            return items.ToArray();
        }

        /// <summary>
        /// Returns the stored string or fallback when the key is absent; with the default
        /// dictionary the key match is ordinal and case-sensitive.
        /// </summary>
        private string GetProgramParamValue(ProgramOperationRowModel model, string name, string fallback = "0")
        {
            string value;
            return model.Parameters.TryGetValue(name, out value) ? value : fallback;
        }

        private string GetProgramParameterValue(ProgramOperationRowModel model, string name, string fallback = "0")
        {
            string value;
            return model.Parameters.TryGetValue(name, out value) ? value : fallback;
        }

        /// <summary>
        /// A missing key yields the fallback, which is then passed through
        /// GetProgramVariableDisplayValue like any stored value.
        /// </summary>
        private string GetProgramParameterDisplayValue(ProgramOperationRowModel model, string name, string fallback = "0")
        {
            return GetProgramVariableDisplayValue(GetProgramParameterValue(model, name, fallback));
        }

        /// <summary>
        /// Point parameters default to "0" before being converted to their display form.
        /// </summary>
        private string GetProgramPointParameterDisplayValue(ProgramOperationRowModel model, string name)
        {
            return GetProgramPointIndexDisplayValue(GetProgramParameterValue(model, name, "0"));
        }

        /// <summary>
        /// Returns true only when it overwrote motor_index, and operations outside the run-motor
        /// family are never touched. The index is replaced when it does not parse, is 8 or more, or
        /// is below 4 in multi-axis mode. That leaves 0..7 valid for single-axis and 4..7 for
        /// multi-axis. Example: multiAxis true and motor_index "2" stores fallbackMotor and returns
        /// true. fallbackMotor itself is written without being checked.
        /// </summary>
        private static bool NormalizeProgramMotorIndexIfNeeded(ProgramOperationRowModel model, string fallbackMotor, bool multiAxis)
        {
            if (!IsRunMotorFamilyOperation(model.Type))
            {
                return false;
            }

            byte motorIndex;
            if (!TryParseProgramIndexerMotorTarget(GetProgramParam(model, "motor_index", fallbackMotor), out motorIndex) ||
                motorIndex >= 8 ||
                (multiAxis && motorIndex < 4))
            {
                model.Parameters["motor_index"] = fallbackMotor;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Id is nullable, so an option can carry a name with no numeric id.
        /// </summary>
        private sealed class RoiOption
        {
            public int? Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// In-memory form of one program-sequence row; parameter values are kept as strings and
        /// parsed where they are used.
        /// </summary>
        private sealed class ProgramOperationRowModel
        {
            public string Type { get; set; } = string.Empty;
            public string Label { get; set; } = string.Empty;
            public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// ToString returns DisplayText, so list controls show the type and description separated
        /// by two spaces.
        /// </summary>
        private sealed class ProgramOperationTypeOption
        {
            public ProgramOperationTypeOption(string type, string description)
            {
                Type = type;
                Description = description;
            }

            public string Type { get; }
            public string Description { get; }

            public string DisplayText
            {
                get { return Type + "  " + Description; }
            }

            public override string ToString()
            {
                return DisplayText;
            }
        }

        /// <summary>
        /// CreateDefault runs EnsureDisplayNameDefaults on a fresh instance; a plain constructor
        /// call gives empty maps. The maps as built here match keys without regard to case.
        /// </summary>
        private sealed class DisplayNameConfig
        {
            public static DisplayNameConfig CreateDefault()
            {
                DisplayNameConfig config = new DisplayNameConfig();
                EnsureDisplayNameDefaults(config);
                return config;
            }

            public Dictionary<string, string> X { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Y { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> M { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Programs { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> Variables { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Pairs a display-name category with its key; both are fixed at construction.
        /// </summary>
        private sealed class DisplayNameRowTag
        {
            public DisplayNameRowTag(string category, string key)
            {
                Category = category;
                Key = key;
            }

            public string Category { get; }
            public string Key { get; }
        }

        /// <summary>
        /// SystemSettings is a nullable struct, so a program file can omit the motion settings
        /// entirely. Operations and points appear both at top level and inside each program slot.
        /// </summary>
        private sealed class ProgramFileModel
        {
            public int FormatVersion { get; set; } = 5;
            public DisplayNameConfig DisplayNames { get; set; }
            public MotionSystemConfigModel? SystemSettings { get; set; }
            public List<ProgramSlotFileItem> Programs { get; set; } = new List<ProgramSlotFileItem>();
            public List<ProgramPointFileItem> Points { get; set; } = new List<ProgramPointFileItem>();
            public List<ProgramOperationFileItem> Operations { get; set; } = new List<ProgramOperationFileItem>();
        }

        /// <summary>
        /// Wrapper for saving system settings alone, with its own format version.
        /// </summary>
        private sealed class MotionSystemConfigFileModel
        {
            public int FormatVersion { get; set; } = 4;
            public MotionSystemConfigModel SystemSettings { get; set; }
        }

        /// <summary>
        /// Wrapper for saving points alone.
        /// </summary>
        private sealed class ProgramPointFileModel
        {
            public int FormatVersion { get; set; } = 1;
            public List<ProgramPointFileItem> Points { get; set; } = new List<ProgramPointFileItem>();
        }

        /// <summary>
        /// Serialized form of one program slot, holding its index, name, operations and points.
        /// </summary>
        private sealed class ProgramSlotFileItem
        {
            public int ProgramIndex { get; set; }
            public string Name { get; set; } = string.Empty;
            public List<ProgramOperationFileItem> Operations { get; set; } = new List<ProgramOperationFileItem>();
            public List<ProgramPointFileItem> Points { get; set; } = new List<ProgramPointFileItem>();
        }

        private sealed class ProgramOperationFileItem
        {
            public string Type { get; set; } = string.Empty;
            public string Label { get; set; } = string.Empty;
            public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Point coordinates are whole numbers on the X, Y, Z and R axes.
        /// </summary>
        private sealed class ProgramPointFileItem
        {
            public string Label { get; set; } = string.Empty;
            public int X { get; set; }
            public int Y { get; set; }
            public int Z { get; set; }
            public int R { get; set; }
        }

        /// <summary>
        /// In memory a slot holds row models for operations but reuses the file item type for
        /// points.
        /// </summary>
        private sealed class ProgramSlotModel
        {
            public string Name { get; set; } = string.Empty;
            public List<ProgramOperationRowModel> Operations { get; set; } = new List<ProgramOperationRowModel>();
            public List<ProgramPointFileItem> Points { get; set; } = new List<ProgramPointFileItem>();
        }

        private sealed class UiSettingsConfig
        {
            /// <summary>
            /// Defaults to "zh-CN" when no language has been saved.
            /// </summary>
            public string Language { get; set; } = "zh-CN";
        }

        /// <summary>
        /// One translatable text, keyed by Name, with a string for each supported language.
        /// </summary>
        private sealed class UiTextEntry
        {
            public string Name { get; set; } = string.Empty;
            public string Zh { get; set; } = string.Empty;
            public string En { get; set; } = string.Empty;
            public string Pt { get; set; } = string.Empty;
        }

        private sealed class UiLanguageOption
        {
            public UiLanguageOption(UiLanguage language, string displayName)
            {
                Language = language;
                DisplayName = displayName;
            }

            public UiLanguage Language { get; }
            public string DisplayName { get; }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// ToString returns DisplayName so a combo box shows the readable port name.
        /// </summary>
        private sealed class CommPortOption
        {
            public GarriroCommPort Port { get; }
            public string DisplayName { get; }

            public CommPortOption(GarriroCommPort port, string displayName)
            {
                Port = port;
                DisplayName = displayName;
            }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Pairs a numeric input value with the label shown for it.
        /// </summary>
        private sealed class XInputOption
        {
            public uint Value { get; }
            public string DisplayName { get; }

            public XInputOption(uint value, string displayName)
            {
                Value = value;
                DisplayName = displayName;
            }

            public override string ToString()
            {
                return DisplayName;
            }
        }

        /// <summary>
        /// Backed by a byte with explicit values 0 to 4, so each member's number stays fixed even
        /// if the order of members changes.
        /// </summary>
        private enum GarriroCommPort : byte
        {
            Ch340 = 0,
            Rs485_1 = 1,
            Ttl = 2,
            Rs232_1 = 3,
            Rs485_2 = 4
        }

        /// <summary>
        /// Run states a program slot can show in the UI.
        /// </summary>
        private enum ProgramSlotUiState
        {
            Empty,
            Stopped,
            Running,
            Paused,
            Done,
            Error
        }

        /// <summary>
        /// This is a struct, so assigning it copies the scalar fields while every array field still
        /// refers to the same array. In default(MotionSystemConfigModel) all numbers are zero, all
        /// flags false and all arrays null.
        /// </summary>
        private struct MotionSystemConfigModel
        {
            /// <summary>
            /// Step rates are unsigned values in Hz; accelerations are in steps per second squared.
            /// </summary>
            public uint StartRateHz;
            public uint EndRateHz;
            public uint AccelerationStepsPerS2;
            public uint HomeSearchRateHz;
            public uint HomeBackoffRateHz;
            public uint HomeLatchRateHz;
            public uint ResetRateHz;
            public bool HomeInitEnabled;
            public int HomeInitX;
            public int HomeInitY;
            public int HomeInitZ;
            public int HomeInitR;
            public bool RunEndEnabled;
            public int RunEndX;
            public int RunEndY;
            public int RunEndZ;
            public int RunEndR;
            public uint AxisMaxX;
            public uint AxisMaxY;
            public uint AxisMaxZ;
            public uint AxisMaxR;
            public bool VisionEnabled;
            public uint ArcAccelerationStepsPerS2;
            public uint ArcMaxRateHz;
            public uint AxisMaxRateX;
            public uint AxisMaxRateY;
            public uint AxisMaxRateZ;
            public uint AxisMaxRateR;
            public bool CncInterpolationEnabled;
            public bool RAxisEnabled;
            public bool RAxisLimitEnabled;
            public bool AutoMultiAxisResetAfterSystemReset;
            public GarriroCommPort ProtocolPort;
            public GarriroCommPort TracePort;
            public uint PulseEquivalentNm;
            public uint RAnglePulseEquivalentX1000;
            public uint Motor0DefaultRateHz;
            public uint Motor1DefaultRateHz;
            public uint Motor2DefaultRateHz;
            public uint Motor3DefaultRateHz;
            public uint Motor4DefaultRateHz;
            public uint Motor5DefaultRateHz;
            public uint Motor6DefaultRateHz;
            public uint Motor7DefaultRateHz;
            /// <summary>
            /// The struct does not fix the length of these per-motor arrays; code that reads them
            /// must check for null and check the length.
            /// </summary>
            public uint[] MultiAxisAuxMotorDefaultRateHz;
            public bool[] MotorHomeEnabled;
            public uint[] MotorHomeRateHz;
            public uint[] MotorHomeMaxTravel;
            public uint[] MotorPostResetPosition;
            public bool[] MultiAxisAuxMotorHomeEnabled;
            public uint[] MultiAxisAuxMotorHomeRateHz;
            public uint[] MultiAxisAuxMotorHomeMaxTravel;
            public uint[] MultiAxisAuxMotorPostResetPosition;
            /// <summary>
            /// Each physical control pairs an enable flag with the number of the input it reads.
            /// </summary>
            public bool PhysicalRunResumeEnabled;
            public uint PhysicalRunResumeInput;
            public bool PhysicalSoftStopEnabled;
            public uint PhysicalSoftStopInput;
            public bool PhysicalHardPauseEnabled;
            public uint PhysicalHardPauseInput;
            public bool PhysicalEmergencyResetEnabled;
            public uint PhysicalEmergencyResetInput;
            public uint[] PhysicalButtonInputs;
            public uint[] PhysicalButtonTypes;
        }
    }
}
