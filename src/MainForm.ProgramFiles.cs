/*
 * Saves and loads the program editor's state as JSON files and sends it to the MCU. That state is
 * the program slots of operations, the shared point list, and optional motion-system settings and
 * display names. Build methods first move pending UI edits into the in-memory slot models, then
 * copy those models into file items. Load methods rebuild slot models from file items, pass each
 * through normalization and only then refresh the UI. NormalizeProgramOperationModel rewrites
 * alternate parameter keys of several operation types into the keys those types use now, so both
 * layouts load the same way. Save paths report cancel or failure by message box and status text
 * and return false.
 */
using System.Globalization;
using System.IO.Compression;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        // ========== 程序段通用持久化（多段 operations，各段可独立保存/载入）==========
        private static void NormalizeProgramOperationModel(ProgramOperationRowModel model)
        {
            // A null model is left alone. Every other path first puts Type into canonical form, so
            // the ordinal type comparisons below match it.
            if (model == null)
            {
                return;
            }

            model.Type = NormalizeProgramOperationType(model.Type);
            // Label is never left null, which keeps the copy into file items free of nulls.
            model.Label ??= string.Empty;
            // SET_VAR folds the counter and flag keys into variable_index, assign_mode and value,
            // then always removes the three alternate keys.
            if (string.Equals(model.Type, "SET_VAR", StringComparison.Ordinal))
            {
                if (!model.Parameters.ContainsKey("variable_index"))
                {
                    // counter_index is copied unchanged. A flag index from 0 to 9 is shifted up by
                    // 10, so flag_index "3" becomes variable_index "13". A flag index of 10 or
                    // more, or one that fails to parse, leaves variable_index unset.
                    if (model.Parameters.TryGetValue("counter_index", out string counterValue))
                    {
                        model.Parameters["variable_index"] = counterValue;
                    }
                    else if (model.Parameters.TryGetValue("flag_index", out string flagValue)
                             && TryParseProgramVariableIndex(flagValue, out byte flagIndex)
                             && flagIndex < 10)
                    {
                        model.Parameters["variable_index"] = (flagIndex + 10).ToString(CultureInfo.InvariantCulture);
                    }
                }
                // A missing assign mode defaults to plain assignment, so older entries with only a
                // flag value act as a direct set.
                if (!model.Parameters.ContainsKey("assign_mode"))
                {
                    model.Parameters["assign_mode"] = "=";
                }
                if (!model.Parameters.ContainsKey("value")
                    && model.Parameters.TryGetValue("flag_value", out string valueText))
                {
                    model.Parameters["value"] = valueText;
                }
                // These keys are removed even when they were not mapped. For example, flag_index
                // "12" is dropped and no variable_index is added.
                model.Parameters.Remove("counter_index");
                model.Parameters.Remove("flag_index");
                model.Parameters.Remove("flag_value");
                return;
            }
            // RUN_MOTOR fills a missing motor index with "4" and a missing pulse count with "0".
            // run_mode is always rewritten to its canonical constant, so display-text or numeric
            // forms are stored in one spelling.
            if (string.Equals(model.Type, "RUN_MOTOR", StringComparison.Ordinal))
            {
                if (!model.Parameters.ContainsKey("motor_index"))
                {
                    model.Parameters["motor_index"] = "4";
                }
                model.Parameters["run_mode"] = NormalizeProgramRunMotorMode(GetProgramParam(model, "run_mode", ProgramRunMotorModeContinuous));
                if (!model.Parameters.ContainsKey("pulse_count"))
                {
                    model.Parameters["pulse_count"] = "0";
                }
                return;
            }
            // RUN_INDEXER fills missing target and input defaults and discards any station_count
            // key.
            if (string.Equals(model.Type, "RUN_INDEXER", StringComparison.Ordinal))
            {
                if (!model.Parameters.ContainsKey("target"))
                {
                    model.Parameters["target"] = "M0";
                }
                if (!model.Parameters.ContainsKey("input_index"))
                {
                    model.Parameters["input_index"] = "X0";
                }
                model.Parameters.Remove("station_count");
                return;
            }
            // compare_value is kept only when compare_source is MANUAL_VALUE, compared without
            // regard to case. A missing source defaults to ProgramXStateCloseText, so the value is
            // removed in that case.
            if (string.Equals(model.Type, "JUMP_IF_INPUT", StringComparison.Ordinal))
            {
                string compareSource = GetProgramParam(model, "compare_source", ProgramXStateCloseText);
                if (!string.Equals(compareSource, "MANUAL_VALUE", StringComparison.OrdinalIgnoreCase))
                {
                    model.Parameters.Remove("compare_value");
                }
                return;
            }
            // TEST_PRECISION only adds missing keys. Values already present are never
            // range-checked or changed here.
            if (string.Equals(model.Type, "TEST_PRECISION", StringComparison.Ordinal))
            {
                if (!model.Parameters.ContainsKey("axis"))
                {
                    model.Parameters["axis"] = DefaultTestPrecisionAxis;
                }
                if (!model.Parameters.ContainsKey("test_pulse_count"))
                {
                    model.Parameters["test_pulse_count"] = DefaultTestPrecisionPulseCount.ToString(CultureInfo.InvariantCulture);
                }
                if (!model.Parameters.ContainsKey("test_count"))
                {
                    model.Parameters["test_count"] = DefaultTestPrecisionCount.ToString(CultureInfo.InvariantCulture);
                }
                return;
            }
            // Only a MOVE_RELATIVE that still carries at least one of axis, direction or steps
            // goes on. Every other operation leaves here unchanged.
            if (!string.Equals(model.Type, "MOVE_RELATIVE", StringComparison.Ordinal) ||
                !(model.Parameters.ContainsKey("axis") || model.Parameters.ContainsKey("direction") || model.Parameters.ContainsKey("steps")))
            {
                return;
            }

            string x = GetProgramParam(model, "x", "0").Trim();
            string y = GetProgramParam(model, "y", "0").Trim();
            string z = GetProgramParam(model, "z", "0").Trim();
            string r = GetProgramParam(model, "r", "0").Trim();
            // A non-"0" x, y, z or r wins over the axis form, and the axis keys are simply
            // dropped. The test compares text, so "0.0" counts as non-zero.
            if (x != "0" || y != "0" || z != "0" || r != "0")
            {
                model.Parameters.Remove("axis");
                model.Parameters.Remove("direction");
                model.Parameters.Remove("steps");
                return;
            }

            // If any of the three values fails to parse as an unsigned integer, or axis is 4 or
            // more, the keys are left as they are and no coordinate is written.
            if (!uint.TryParse(GetProgramParam(model, "axis", "0").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint axis) ||
                !uint.TryParse(GetProgramParam(model, "direction", "0").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint direction) ||
                !uint.TryParse(GetProgramParam(model, "steps", "0").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint steps) ||
                axis >= 4u)
            {
                return;
            }

            // Steps are clamped to int.MaxValue before negation so the cast cannot wrap. Direction
            // 0 means negative: axis 1, direction 0, steps 500 gives y = "-500".
            int signedSteps = steps > int.MaxValue ? int.MaxValue : (int)steps;
            if (direction == 0)
            {
                signedSteps = -signedSteps;
            }
            string value = signedSteps.ToString(CultureInfo.InvariantCulture);
            if (axis == 0)
            {
                model.Parameters["x"] = value;
            }
            else if (axis == 1)
            {
                model.Parameters["y"] = value;
            }
            else if (axis == 2)
            {
                model.Parameters["z"] = value;
            }
            else
            {
                model.Parameters["r"] = value;
            }
            // The axis form is removed only after its value has been moved into a coordinate key.
            model.Parameters.Remove("axis");
            model.Parameters.Remove("direction");
            model.Parameters.Remove("steps");
        }

        /// <summary>
        /// Resets the active slot to the default content but keeps its name. The model is replaced
        /// before the slot state, editor and usage monitor are refreshed, so they all read the new
        /// empty slot.
        /// </summary>
        private void ClearActiveProgramSlot()
        {
            string savedName = _programSlots[_activeProgramIndex].Name;
            _programSlots[_activeProgramIndex] = CreateDefaultProgramSlotModel();
            _programSlots[_activeProgramIndex].Name = savedName;
            UpdateProgramSlotUiStateFromContent(_activeProgramIndex);
            LoadProgramSlotIntoUi(_activeProgramIndex);
            UpdateProgramUsageMonitor();
        }

        /// <summary>
        /// Saves the active slot from the UI before copying, so unsaved grid edits reach the file.
        /// Points and each operation's Parameters are copied into new objects, so the file model
        /// shares no dictionaries with the live slots.
        /// </summary>
        private ProgramFileModel BuildProgramFileModel(MotionSystemConfigModel? systemSettings = null)
        {
            SaveActiveProgramSlotFromUi();

            var model = new ProgramFileModel
            {
                SystemSettings = systemSettings,
                DisplayNames = CloneDisplayNameConfig(displayNames)
            };
            foreach (ProgramPointFileItem point in _programPoints)
            {
                model.Points.Add(new ProgramPointFileItem
                {
                    Label = point.Label ?? string.Empty,
                    X = point.X,
                    Y = point.Y,
                    Z = point.Z,
                    R = point.R
                });
            }

            for (int i = 0; i < ProgramSlotCount; i++)
            {
                ProgramSlotModel slot = _programSlots[i];
                // Normalization runs on the live slot object in place, so building a file also
                // rewrites the in-memory model.
                NormalizeProgramSlotModel(slot);
                var slotItem = new ProgramSlotFileItem
                {
                    ProgramIndex = i,
                    Name = NormalizeProgramSlotName(i, slot.Name)
                };
                foreach (ProgramOperationRowModel op in slot.Operations)
                {
                    slotItem.Operations.Add(new ProgramOperationFileItem
                    {
                        Type = op.Type,
                        Label = op.Label,
                        Parameters = new Dictionary<string, string>(op.Parameters, StringComparer.Ordinal)
                    });
                }
                model.Programs.Add(slotItem);
            }
            return model;
        }

        /// <summary>
        /// Clears the label-mismatch tracking and resets every slot to the default first. Any slot
        /// index the file does not mention therefore ends up empty, not holding its previous
        /// content.
        /// </summary>
        private void LoadProgramFileModel(ProgramFileModel model)
        {
            _programLabelMismatchSlots.Clear();
            _programLabelMismatchRowsBySlot.Clear();
            _programPointLabelMismatchRows.Clear();
            for (int i = 0; i < ProgramSlotCount; i++)
            {
                _programSlots[i] = CreateDefaultProgramSlotModel();
            }
            // Points come from the top-level list. The per-slot points read below are used only if
            // this leaves the list empty.
            ReplaceProgramPoints(model.Points);
            if (model.Programs != null && model.Programs.Count > 0)
            {
                List<ProgramPointFileItem> fallbackPoints = null;
                foreach (ProgramSlotFileItem slotItem in model.Programs)
                {
                    // Entries whose ProgramIndex is out of range are skipped without notice. If
                    // two entries share an index, the later one replaces the earlier.
                    if (slotItem.ProgramIndex >= 0 && slotItem.ProgramIndex < ProgramSlotCount)
                    {
                        var slot = new ProgramSlotModel
                        {
                            Name = NormalizeProgramSlotName(slotItem.ProgramIndex, slotItem.Name)
                        };
                        if (slotItem.Operations != null)
                        {
                            foreach (ProgramOperationFileItem opItem in slotItem.Operations)
                            {
                                // Each operation starts from the type's default parameters, and
                                // the file's keys are laid over them. Keys missing from the file
                                // keep their defaults, and null values become empty strings.
                                ProgramOperationRowModel opModel = CreateDefaultProgramOperationModel(opItem.Type ?? string.Empty);
                                opModel.Label = opItem.Label ?? string.Empty;
                                if (opItem.Parameters != null)
                                {
                                    foreach (KeyValuePair<string, string> kv in opItem.Parameters)
                                    {
                                        opModel.Parameters[kv.Key] = kv.Value ?? string.Empty;
                                    }
                                }
                                slot.Operations.Add(opModel);
                            }
                        }
                        // Only the first slot entry with a non-empty Points list is kept as the
                        // fallback point source.
                        if (fallbackPoints == null && slotItem.Points != null && slotItem.Points.Count > 0)
                        {
                            fallbackPoints = slotItem.Points;
                        }
                        _programSlots[slotItem.ProgramIndex] = slot;
                        NormalizeProgramSlotModel(_programSlots[slotItem.ProgramIndex]);
                    }
                }
                if (_programPoints.Count == 0 && fallbackPoints != null)
                {
                    ReplaceProgramPoints(fallbackPoints);
                }
            }
            else
            {
                // A file without a Programs list is read as a single program. Its top-level
                // Operations go into slot 0 under the default name, and the other slots stay at
                // the defaults set above.
                ProgramSlotModel slot = CreateDefaultProgramSlotModel();
                slot.Name = GetDefaultProgramSlotName(0);
                // The default operations from the factory are cleared so that slot 0 holds only
                // the file's operations.
                slot.Operations.Clear();
                if (model.Operations != null)
                {
                    foreach (ProgramOperationFileItem opItem in model.Operations)
                    {
                        ProgramOperationRowModel opModel = CreateDefaultProgramOperationModel(opItem.Type ?? string.Empty);
                        opModel.Label = opItem.Label ?? string.Empty;
                        if (opItem.Parameters != null)
                        {
                            foreach (KeyValuePair<string, string> kv in opItem.Parameters)
                            {
                                opModel.Parameters[kv.Key] = kv.Value ?? string.Empty;
                            }
                        }
                        slot.Operations.Add(opModel);
                    }
                }
                NormalizeProgramSlotModel(slot);
                _programSlots[0] = slot;
            }
            // Settings are applied with updateSavedBaseline false. The Save-to-MCU path passes
            // true only after the MCU accepts the settings.
            ResetAllProgramSlotUiStatesFromContent();
            if (model.SystemSettings.HasValue)
            {
                UpdateMotionSystemUi(model.SystemSettings.Value, updateSavedBaseline: false);
            }
            if (model.DisplayNames != null)
            {
                displayNames = CloneDisplayNameConfig(model.DisplayNames);
                ApplyDisplayNames();
            }
            // The flag is raised only while slot 0's radio button is checked from code. Slot 0 is
            // then loaded into the editor explicitly.
            _programSlotSwitching = true;
            rbProgram0.Checked = true;
            _programSlotSwitching = false;
            LoadProgramSlotIntoUi(0);
            LoadInstructionTestSlotIntoGrid();
        }

        private string GetProgramLocalDirectory()
        {
            return GetDataSubDirectory("Programs");
        }

        private string GetProjectDefaultFilePath()
        {
            return Path.Combine(GetProjectDefaultLocalDirectory(), ProjectDefaultFileName);
        }

        private string GetLegacyProjectDefaultFilePath()
        {
            return Path.Combine(GetProjectDefaultLocalDirectory(), LegacyProjectDefaultFileName);
        }

        /// <summary>
        /// Empty or whitespace names become "program". Otherwise the name is trimmed and each
        /// character in Path.GetInvalidFileNameChars is replaced with '_', so "A/B" becomes "A_B".
        /// </summary>
        private static string SanitizeProgramLocalFileName(string name)
        {
            string safe = string.IsNullOrWhiteSpace(name) ? "program" : name.Trim();
            foreach (char ch in Path.GetInvalidFileNameChars())
            {
                safe = safe.Replace(ch, '_');
            }
            return string.IsNullOrWhiteSpace(safe) ? "program" : safe;
        }

        /// <returns>用户选择的本地 .json 完整路径；取消则为 null。</returns>
        private string SelectJsonFilePathToSave(string initialDirectory, string defaultFileName, string filter)
        {
            // The directory is created so the dialog can open in it even on first use.
            Directory.CreateDirectory(initialDirectory);
            // Any extension on the default name is dropped and ".json" is added back, after
            // sanitizing.
            string safeName = SanitizeProgramLocalFileName(Path.GetFileNameWithoutExtension(defaultFileName)) + ".json";
            using var dialog = new SaveFileDialog
            {
                Filter = filter,
                InitialDirectory = initialDirectory,
                FileName = safeName,
                DefaultExt = "json",
                AddExtension = true,
                OverwritePrompt = true,
                CheckPathExists = true,
                RestoreDirectory = true
            };
            // Any result other than OK, including closing the dialog, returns null. Callers treat
            // that as a silent cancel.
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }

        private ProgramFileModel BuildActiveProgramFileModel()
        {
            // Pending cell edits are committed before the slot is read from the UI. Otherwise a
            // cell still being edited would be missing from the saved slot.
            CommitProgramEditorEdits();
            SaveActiveProgramSlotFromUi();

            // Holds only the active slot, with its real ProgramIndex. It has no points, system
            // settings or display names.
            var model = new ProgramFileModel();
            ProgramSlotModel slot = _programSlots[_activeProgramIndex];
            NormalizeProgramSlotModel(slot);
            var slotItem = new ProgramSlotFileItem
            {
                ProgramIndex = _activeProgramIndex,
                Name = NormalizeProgramSlotName(_activeProgramIndex, slot.Name)
            };
            foreach (ProgramOperationRowModel op in slot.Operations)
            {
                slotItem.Operations.Add(new ProgramOperationFileItem
                {
                    Type = op.Type,
                    Label = op.Label,
                    Parameters = new Dictionary<string, string>(op.Parameters, StringComparer.Ordinal)
                });
            }
            model.Programs.Add(slotItem);
            return model;
        }

        /// <summary>
        /// Merges one slot into the existing config_default.json at its fixed path, with no dialog.
        /// Other slots and sections are written back as they were read, and only the entry with the
        /// same ProgramIndex is replaced.
        /// </summary>
        private bool SaveActiveProgramSlotSectionToConfigDefault(ProgramFileModel activeProgramModel = null)
        {
            activeProgramModel ??= BuildActiveProgramFileModel();
            // A model with a null or empty Programs list fails here, before any file is touched.
            ProgramSlotFileItem? activeItem = activeProgramModel.Programs?.FirstOrDefault();
            if (activeItem == null)
            {
                MessageBox.Show("当前任务为空或格式不正确");
                SetStatus("当前任务保存到 config_default.json 失败");
                return false;
            }

            string path = GetProjectDefaultFilePath();
            try
            {
                Directory.CreateDirectory(GetProjectDefaultLocalDirectory());
                // If the existing file cannot be read for the update, the save stops, so the file
                // is not overwritten with a partial model.
                if (!TryLoadProjectDefaultModelForSectionUpdate(path, out ProgramFileModel existingModel, out string loadError))
                {
                    MessageBox.Show("当前任务保存到 config_default.json 失败: " + loadError);
                    SetStatus("当前任务保存到 config_default.json 失败");
                    return false;
                }

                // Both lists are made non-null so that the edit and the later serialization do not
                // fail on a file that lacks them.
                existingModel.Programs ??= new List<ProgramSlotFileItem>();
                existingModel.Points ??= new List<ProgramPointFileItem>();
                // All entries with this index are removed before the new one is added, so exactly
                // one remains. Sorting keeps the entries in index order in the file.
                existingModel.Programs.RemoveAll(p => p.ProgramIndex == activeItem.ProgramIndex);
                existingModel.Programs.Add(activeItem);
                existingModel.Programs = existingModel.Programs
                    .OrderBy(p => p.ProgramIndex)
                    .ToList();

                File.WriteAllText(path, SerializeProgramFileModel(existingModel));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("当前任务保存到 config_default.json 失败: " + ex.Message);
                SetStatus("当前任务保存到 config_default.json 失败");
                return false;
            }
        }

        /// <summary>
        /// Runs in a fixed order: build the model, confirm an empty slot, write
        /// config_default.json, then download to the MCU. A download failure therefore leaves the
        /// file already updated.
        /// </summary>
        private bool SaveActiveProgramSlotSectionToConfigDefaultAndMcu()
        {
            ProgramFileModel activeProgramModel = BuildActiveProgramFileModel();
            // Declining the empty-slot prompt cancels before any file write or download.
            if (!ConfirmEmptyProgramSlotDownloads(new[] { _activeProgramIndex }))
            {
                SetStatus($"{GetProgramSlotStatusName(_activeProgramIndex)}保存下载已取消: 本地任务为空");
                return false;
            }
            if (!SaveActiveProgramSlotSectionToConfigDefault(activeProgramModel))
            {
                return false;
            }
            if (!DownloadActiveProgramSlotToMcu(false))
            {
                SetStatus($"{GetProgramSlotStatusName(_activeProgramIndex)}已保存到 config_default.json，MCU 下载失败");
                return false;
            }

            SetStatus($"{GetProgramSlotStatusName(_activeProgramIndex)}已保存到 config_default.json 并下载到 MCU");
            return true;
        }

        /// <summary>
        /// Falls back to the Programs directory and a JSON filter when none is given. A cancelled
        /// dialog returns false without a message or status change.
        /// </summary>
        private bool SaveProgramFileModelToLocal(ProgramFileModel model, string defaultName, string statusName, string initialDirectory = null, string filter = null)
        {
            string dir = string.IsNullOrWhiteSpace(initialDirectory) ? GetProgramLocalDirectory() : initialDirectory;
            string path = SelectJsonFilePathToSave(
                dir,
                defaultName,
                string.IsNullOrWhiteSpace(filter) ? "任务文件 (*.json)|*.json|所有文件 (*.*)|*.*" : filter);
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                // A reported write error and a thrown exception are shown to the user the same
                // way.
                if (!TryWriteProgramFileModel(path, model, out string writeError))
                {
                    MessageBox.Show("本地保存失败: " + writeError);
                    SetStatus(statusName + "本地保存失败");
                    return false;
                }

                SetStatus(statusName + "已本地保存: " + Path.GetFileName(path));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("本地保存失败: " + ex.Message);
                SetStatus(statusName + "本地保存失败");
                return false;
            }
        }

        /// <summary>
        /// True for the four motor operation types, compared after type normalization, so aliases
        /// that normalize to these types also count.
        /// </summary>
        private static bool IsRunMotorFamilyOperation(string opType)
        {
            string type = NormalizeProgramOperationType(opType);
            return string.Equals(type, "RUN_MOTOR", StringComparison.Ordinal) ||
                   string.Equals(type, "SET_MOTOR_SPEED", StringComparison.Ordinal) ||
                   string.Equals(type, "STOP_MOTOR", StringComparison.Ordinal) ||
                   string.Equals(type, "SET_MOTOR_DIRECTION", StringComparison.Ordinal);
        }

        /// <summary>
        /// The value is trimmed and matched without regard to case. The fixed-pulse constant, its
        /// display text, "fixed", "fixed_pulse", "pulse" or "1" give fixed pulses. Anything else,
        /// including null or empty, gives continuous, so " PULSE " is fixed and "2" is continuous.
        /// </summary>
        private static string NormalizeProgramRunMotorMode(string value)
        {
            string text = (value ?? string.Empty).Trim();
            if (string.Equals(text, ProgramRunMotorModeFixedPulses, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, ProgramRunMotorModeFixedPulsesText, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, "fixed", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, "fixed_pulse", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, "pulse", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(text, "1", StringComparison.OrdinalIgnoreCase))
            {
                return ProgramRunMotorModeFixedPulses;
            }
            return ProgramRunMotorModeContinuous;
        }

        private static bool IsProgramRunMotorFixedPulseMode(string value)
        {
            return string.Equals(NormalizeProgramRunMotorMode(value), ProgramRunMotorModeFixedPulses, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns localized text, with the English wording as the fallback passed to LocalText.
        /// </summary>
        private string GetProgramRunMotorModeDisplayValue(string value)
        {
            return IsProgramRunMotorFixedPulseMode(value)
                ? LocalText(ProgramRunMotorModeFixedPulsesText, "Fixed Pulses")
                : LocalText(ProgramRunMotorModeContinuousText, "Continuous");
        }

        /// <summary>任务/工程 .json；取消返回 null。initial 为空则默认 Programs。</summary>
        private ProgramFileModel SelectAndLoadProgramFileModelFromLocal(string initialDirectory = null, string filter = null)
        {
            // The directory is created before the dialog so the dialog can start there.
            string dir = string.IsNullOrWhiteSpace(initialDirectory) ? GetProgramLocalDirectory() : initialDirectory;
            Directory.CreateDirectory(dir);
            using var dialog = new OpenFileDialog
            {
                Filter = string.IsNullOrWhiteSpace(filter) ? "任务文件 (*.json)|*.json|工程文件 (*.json)|*.json|所有文件 (*.*)|*.*" : filter,
                InitialDirectory = dir
            };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            try
            {
                string json = File.ReadAllText(dialog.FileName);
                // IncludeFields lets the file's public fields be read as well as its properties.
                var opts = new JsonSerializerOptions { IncludeFields = true };
                ProgramFileModel model = JsonSerializer.Deserialize<ProgramFileModel>(json, opts);
                // Valid JSON that deserializes to null, such as the literal null, is reported as
                // an empty or malformed file. Read and parse errors are caught below and show the
                // exception message.
                if (model == null)
                {
                    MessageBox.Show("任务文件为空或格式不正确");
                    SetStatus("本地加载失败");
                    return null;
                }

                return model;
            }
            catch (Exception ex)
            {
                MessageBox.Show("本地加载失败: " + ex.Message);
                SetStatus("本地加载失败");
                return null;
            }
        }

        private bool SaveAllProgramsToLocal()
        {
            // System settings are parsed before the dialog. Invalid input stops the save before
            // the user picks a file, and nothing is sent to the MCU on this path.
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel systemSettings, out string systemParseError))
            {
                MessageBox.Show("系统设置保存失败: " + systemParseError);
                SetStatus("完整工程本地保存失败");
                return false;
            }

            return SaveProgramFileModelToLocal(
                BuildProgramFileModel(systemSettings),
                ProjectDefaultFileName,
                "config_default",
                GetProjectDefaultLocalDirectory(),
                "config_default 文件 (*.json)|*.json|所有文件 (*.*)|*.*");
        }

        /// <summary>顶栏 Save：系统参数 + 全部任务 + 点阵写入本机 config_default.json 并下发到 MCU。</summary>
        private bool SaveConfigDefaultToFileAndMcu()
        {
            // Pending grid edits are committed first so the settings check and the slot save see
            // the edited values.
            CommitProgramEditorEdits();
            if (!TryReadMotionSystemConfigInputs(out MotionSystemConfigModel systemSettings, out string systemParseError))
            {
                MessageBox.Show("系统设置保存失败: " + systemParseError);
                SetStatus("config_default 保存失败");
                return false;
            }

            string dir = GetProjectDefaultLocalDirectory();
            // The file is chosen first and the overwrite-and-download warning is shown afterwards.
            // That warning defaults to No, so pressing Enter cancels.
            string path = SelectJsonFilePathToSave(dir, ProjectDefaultFileName, "config_default 文件 (*.json)|*.json|所有文件 (*.*)|*.*");
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            bool fileSaved = false;
            try
            {
                DialogResult confirm = MessageBox.Show(
                    "Save 将先保存本地 config_default.json，再把当前系统参数、全部任务和点阵写入 MCU。\r\n\r\n是否继续？",
                    "Save",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2);
                if (confirm != DialogResult.Yes)
                {
                    SetStatus("config_default 保存已取消");
                    return false;
                }

                // The active slot is saved from the UI before the empty-slot check, so the check
                // sees the current edits and not the last saved state.
                SaveActiveProgramSlotFromUi();
                if (!ConfirmEmptyProgramSlotDownloads(Enumerable.Range(0, ProgramSlotCount)))
                {
                    SetStatus("config_default 保存已取消: 存在空任务");
                    return false;
                }
                SaveProgramPointsFromUi();
                // An empty point list needs its own confirmation, because downloading it clears
                // the point matrix on the MCU.
                if (_programPoints.Count == 0 && !ConfirmDownloadWillClearMcuConfigs(["点阵"]))
                {
                    SetStatus("config_default 保存已取消: 点阵为空");
                    return false;
                }

                ProgramFileModel model = BuildProgramFileModel(systemSettings);
                Directory.CreateDirectory(Path.GetDirectoryName(path) ?? dir);
                File.WriteAllText(path, SerializeProgramFileModel(model));
                // Marks the local write as done, so a later exception is reported as a download
                // failure and not as a save failure.
                fileSaved = true;

                // With no open, connected port, the file stays saved but the method returns false,
                // the same as any other download failure.
                if (serial == null || !serial.IsPortOpen || !serial.IsConnected)
                {
                    MessageBox.Show("config_default.json 已保存，但机器未连接，无法下载到MCU");
                    SetStatus("config_default 已保存，MCU 未下载: 机器未连接");
                    return false;
                }
                if (!SendMotionSystemConfig(systemSettings, out string systemWriteError))
                {
                    MessageBox.Show("config_default.json 已保存，但 MCU 系统参数下发失败: " + systemWriteError);
                    SetStatus("config_default 已保存，MCU 系统参数下发失败: " + systemWriteError);
                    return false;
                }
                // The saved baseline is updated only after the MCU accepts the system settings.
                // Vision runs only when both CNC interpolation and vision are enabled.
                UpdateMotionSystemUi(systemSettings, updateSavedBaseline: true);
                ApplyVisionEnabledRuntime(systemSettings.CncInterpolationEnabled && systemSettings.VisionEnabled);
                // Slots are downloaded before points, and the first failure stops the sequence. A
                // point failure can therefore leave the MCU with new programs and old points.
                if (!DownloadAllProgramSlotsToMcu(false))
                {
                    SetStatus("config_default 已保存，MCU 任务下载失败");
                    return false;
                }
                if (!DownloadProgramPointsToMcu(false))
                {
                    SetStatus("config_default 已保存，MCU 点阵下载失败");
                    return false;
                }
                SetStatus("config_default 已保存并下载到 MCU: " + Path.GetFileName(path));
                return true;
            }
            catch (Exception ex)
            {
                if (fileSaved)
                {
                    MessageBox.Show("config_default.json 已保存，但下载到 MCU 失败: " + ex.Message);
                    SetStatus("config_default 已保存，MCU 下载失败");
                    return false;
                }

                MessageBox.Show("config_default 保存失败: " + ex.Message);
                SetStatus("config_default 保存失败");
                return false;
            }
        }

        private void LoadConfigDefaultFromMcu()
        {
            // Does nothing while a startup MCU load is already running, so a second load cannot
            // start on top of it.
            if (_startupMcuLoadInProgress)
            {
                return;
            }
            RunStartupMcuLoadWithProgress();
        }

        /// <summary>
        /// Loading a whole project replaces every slot, the points, and any settings and display
        /// names the file contains.
        /// </summary>
        private bool LoadAllProgramsFromLocal()
        {
            ProgramFileModel model = SelectAndLoadProgramFileModelFromLocal(
                GetProjectDefaultLocalDirectory(),
                "config_default 文件 (*.json)|*.json|工程文件 (*.json)|*.json|所有文件 (*.*)|*.*");
            if (model == null)
            {
                return false;
            }

            LoadProgramFileModel(model);
            SetStatus("config_default 已从本地加载");
            return true;
        }

        /// <summary>
        /// Both saves are always attempted, even if the first fails. The result is true only when
        /// both succeed. When both fail, no combined status is set here, and the statuses set by
        /// the failed saves stay on screen.
        /// </summary>
        private bool SaveActiveProgramSlotToLocal()
        {
            string slotLabel = GetProgramSlotDisplayName(_activeProgramIndex);
            ProgramFileModel activeProgramModel = BuildActiveProgramFileModel();
            bool configSaved = SaveActiveProgramSlotSectionToConfigDefault(activeProgramModel);
            // The slot's display name is used as both the default file name and the status prefix.
            bool localSaved = SaveProgramFileModelToLocal(activeProgramModel, slotLabel, slotLabel);

            if (configSaved && localSaved)
            {
                SetStatus($"{slotLabel}已保存到 config_default.json，并单独保存到文件");
            }
            else if (configSaved && !localSaved)
            {
                SetStatus($"{slotLabel}已保存到 config_default.json，单独文件保存取消或失败");
            }
            else if (!configSaved && localSaved)
            {
                SetStatus($"{slotLabel}已单独保存，config_default.json 更新失败");
            }
            return configSaved && localSaved;
        }

        private bool LoadActiveProgramSlotFromLocal()
        {
            // Prefers the entry whose ProgramIndex matches the active slot and falls back to the
            // first entry. A file saved from any slot can therefore be loaded into the current
            // one.
            ProgramFileModel model = SelectAndLoadProgramFileModelFromLocal();
            if (model == null)
            {
                return false;
            }

            ProgramSlotFileItem slotItem = null;
            if (model.Programs != null && model.Programs.Count > 0)
            {
                slotItem = model.Programs.FirstOrDefault(p => p.ProgramIndex == _activeProgramIndex)
                           ?? model.Programs[0];
            }

            if (slotItem == null)
            {
                MessageBox.Show("本地文件中没有任务内容");
                SetStatus("当前任务本地加载失败");
                return false;
            }

            // The slot keeps its current name, not the name stored in the file, and the file's
            // points are ignored.
            string currentName = _programSlots[_activeProgramIndex].Name;
            var slot = new ProgramSlotModel
            {
                Name = NormalizeProgramSlotName(_activeProgramIndex, currentName)
            };
            if (slotItem.Operations != null)
            {
                foreach (ProgramOperationFileItem opItem in slotItem.Operations)
                {
                    ProgramOperationRowModel opModel = CreateDefaultProgramOperationModel(opItem.Type ?? string.Empty);
                    opModel.Label = opItem.Label ?? string.Empty;
                    if (opItem.Parameters != null)
                    {
                        foreach (KeyValuePair<string, string> kv in opItem.Parameters)
                        {
                            opModel.Parameters[kv.Key] = kv.Value ?? string.Empty;
                        }
                    }
                    slot.Operations.Add(opModel);
                }
            }

            // The rebuilt slot is normalized before it replaces the live slot and before the UI is
            // refreshed from it.
            NormalizeProgramSlotModel(slot);
            _programSlots[_activeProgramIndex] = slot;
            UpdateProgramSlotUiStateFromContent(_activeProgramIndex);
            LoadProgramSlotIntoUi(_activeProgramIndex);
            SetStatus($"{GetProgramSlotDisplayName(_activeProgramIndex)}已从本地加载");
            return true;
        }

        private ProgramPointFileModel BuildProgramPointFileModel()
        {
            // Saves the point grid from the UI first, so the file holds the current edits. Null
            // labels are written as empty strings.
            SaveProgramPointsFromUi();

            var model = new ProgramPointFileModel();
            foreach (ProgramPointFileItem point in _programPoints)
            {
                model.Points.Add(new ProgramPointFileItem
                {
                    Label = point.Label ?? string.Empty,
                    X = point.X,
                    Y = point.Y,
                    Z = point.Z,
                    R = point.R
                });
            }
            return model;
        }

        private bool SaveProgramPointsToLocal()
        {
            string dir = GetPointMatrixLocalDirectory();
            string path = SelectJsonFilePathToSave(dir, PointMatrixFileName, "点阵文件 (*.json)|*.json|所有文件 (*.*)|*.*");
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            try
            {
                // Points are written as indented JSON with JsonSerializer directly, not through
                // SerializeProgramFileModel. Any write error is caught and shown to the user.
                var options = new JsonSerializerOptions { WriteIndented = true };
                File.WriteAllText(path, JsonSerializer.Serialize(BuildProgramPointFileModel(), options));
                SetStatus("点阵已本地保存: " + Path.GetFileName(path));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("点阵本地保存失败: " + ex.Message);
                SetStatus("点阵本地保存失败");
                return false;
            }
        }
    }
}
