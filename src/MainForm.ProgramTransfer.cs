/*
 * Moves the global point table and the program slots between the editor, the config_default.json
 * project file and the MCU over the serial link. Saving points loads the existing file model,
 * replaces only its Points section and writes it back, so the other sections survive. After an MCU
 * read, ApplyProjectDefaultAfterMcuRead lays local labels, slot names and display names over the
 * MCU data without changing MCU instructions or coordinates, and fills the mismatch collections
 * used for highlighting. Downloads stop program tasks, then build, send and read back each image.
 * Each transfer is wrapped in SetProgramTransferBusy(true) with a matching false in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace VisionPickPlace;

public partial class MainForm : Form
{
    /// <summary>
    /// Saves the in-memory points into the Points section of config_default.json. Pass updateFromUi
    /// false only when the caller has already run SaveProgramPointsFromUi. The existing file is
    /// loaded first so that Programs, SystemSettings and DisplayNames are written back as they were
    /// read. Returns false after a message box and a status update if loading fails or anything
    /// throws.
    /// </summary>
    private bool SaveProgramPointsSectionToConfigDefault(bool updateFromUi = true)
    {
        if (updateFromUi)
        {
            SaveProgramPointsFromUi();
        }

        var filePath = GetProjectDefaultFilePath();
        try
        {
            // Creates the local project directory before the load and the write;
            // Directory.CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(GetProjectDefaultLocalDirectory());
            if (!TryLoadProjectDefaultModelForSectionUpdate(filePath, out var model, out var error))
            {
                MessageBox.Show("点阵保存到 config_default.json 失败: " + error);
                SetStatus("点阵保存到 config_default.json 失败");
                return false;
            }

            // Gives a file model that had no programs an empty list, so it is written as an empty
            // array rather than null.
            model.Programs ??= [];
            // Only the Points section changes; every other section of the loaded model is written
            // back unchanged.
            model.Points = BuildProgramPointFileModel().Points;
            File.WriteAllText(filePath, SerializeProgramFileModel(model));
            SetStatus("点阵已保存到 config_default.json");
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Show("点阵保存到 config_default.json 失败: " + ex.Message);
            SetStatus("点阵保存到 config_default.json 失败");
            return false;
        }
    }

    /// <summary>
    /// The order matters. Editor points are saved, an empty table needs confirmation, the file is
    /// saved without re-reading the editor, and the MCU download runs without asking again. If the
    /// file save fails the MCU is not touched. If the download fails the file is already written,
    /// and the status says so.
    /// </summary>
    private bool SaveProgramPointsSectionToConfigDefaultAndMcu()
    {
        SaveProgramPointsFromUi();
        // A one-item list makes ConfirmDownloadWillClearMcuConfigs show its single-config wording.
        if (_programPoints.Count == 0 &&
            !ConfirmDownloadWillClearMcuConfigs(["点阵"]))
        {
            SetStatus("点阵保存下载已取消: 本地点阵为空");
            return false;
        }

        if (!SaveProgramPointsSectionToConfigDefault(updateFromUi: false))
        {
            return false;
        }

        if (!DownloadProgramPointsToMcu(confirmEmptyPointTable: false))
        {
            SetStatus("点阵已保存到 config_default.json，MCU 下载失败");
            return false;
        }

        SetStatus("点阵已保存到 config_default.json 并下载到 MCU");
        return true;
    }

    /// <summary>
    /// WriteIndented keeps the project file readable by hand. IncludeFields writes public fields as
    /// well as properties, matching the options that LoadProjectDefaultFileModel reads with.
    /// </summary>
    private static string SerializeProgramFileModel(ProgramFileModel model)
    {
        System.Text.Json.JsonSerializerOptions options = new()
        {
            WriteIndented = true,
            IncludeFields = true
        };
        return System.Text.Json.JsonSerializer.Serialize(model, options);
    }

    /// <summary>
    /// Reports a failed write through error instead of throwing; error is an empty string on
    /// success.
    /// </summary>
    private static bool TryWriteProgramFileModel(string filePath, ProgramFileModel model, out string error)
    {
        try
        {
            File.WriteAllText(filePath, SerializeProgramFileModel(model));
            error = string.Empty;
            return true;
        }
        catch (Exception ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Replaces every in-memory point with the file's points, then refreshes the point grid and the
    /// usage monitor. LoadProjectDefaultFileModel turns a missing Points section into an empty
    /// list, so such a file clears the table without a prompt.
    /// </summary>
    private bool LoadProgramPointsFromLocal()
    {
        var model = LoadProjectDefaultFileModel(out var error);
        if (model is null)
        {
            MessageBox.Show("点阵从 config_default.json 加载失败: " + error);
            SetStatus("点阵从文件加载失败");
            return false;
        }

        ReplaceProgramPoints(model.Points);
        LoadProgramPointsIntoUi();
        UpdateProgramUsageMonitor();
        SetStatus($"点阵已从 config_default.json 加载: {_programPoints.Count}点");
        return true;
    }

    /// <summary>
    /// Tries the current project path, then the legacy path. Returns null with a readable error
    /// when neither exists, when the JSON is the literal null, or when reading or parsing throws.
    /// On success Programs and Points are never null.
    /// </summary>
    private ProgramFileModel? LoadProjectDefaultFileModel(out string error)
    {
        error = string.Empty;
        var filePath = GetProjectDefaultFilePath();
        if (!File.Exists(filePath))
        {
            var legacyFilePath = GetLegacyProjectDefaultFilePath();
            if (File.Exists(legacyFilePath))
            {
                filePath = legacyFilePath;
            }
            else
            {
                // ApplyProjectDefaultAfterMcuRead compares against this exact text to treat a
                // missing file as a non-error, so both strings must change together.
                error = "未找到 config_default.json";
                return null;
            }
        }

        try
        {
            var json = File.ReadAllText(filePath);
            System.Text.Json.JsonSerializerOptions options = new()
            {
                IncludeFields = true
            };

            var model = System.Text.Json.JsonSerializer.Deserialize<ProgramFileModel>(json, options);
            if (model is null)
            {
                // Deserialize returns null only for JSON whose content is the literal null;
                // malformed JSON throws instead and is caught below.
                error = Path.GetFileName(filePath) + " 文件为空或格式不正确";
                return null;
            }

            model.Programs ??= [];
            model.Points ??= [];
            return model;
        }
        catch (Exception ex)
        {
            error = Path.GetFileName(filePath) + " 读取失败: " + ex.Message;
            return null;
        }
    }

    /// <summary>
    /// Merges config_default.json into data just read from the MCU and returns a report with one
    /// line per finding. It returns an empty string when the file simply does not exist and the
    /// load error otherwise. The MCU's instructions, coordinates and system settings always win;
    /// only labels, slot names and display names are taken from the file.
    /// </summary>
    private string ApplyProjectDefaultAfterMcuRead(bool systemConfigOk, bool programsOk)
    {
        var model = LoadProjectDefaultFileModel(out var error);
        if (model is null)
        {
            return string.Equals(error, "未找到 config_default.json", StringComparison.Ordinal)
                ? string.Empty
                : error;
        }

        List<string> messages = [];
        HashSet<int> matchedProgramSlots = [];
        var matchedProgramCount = 0;
        var mismatchedProgramRowCount = 0;
        var rowCountMismatchSlotCount = 0;
        // Clears the mismatch sets first so that highlights from an earlier read do not carry over
        // when the file or the MCU data has changed.
        _programLabelMismatchSlots.Clear();
        _programLabelMismatchRowsBySlot.Clear();
        _programPointLabelMismatchRows.Clear();

        if (programsOk)
        {
            List<string> programMismatchMessages = [];
            ApplyProjectDefaultProgramMetadata(
                model,
                matchedProgramSlots,
                out matchedProgramCount,
                out mismatchedProgramRowCount,
                out rowCountMismatchSlotCount,
                programMismatchMessages);
            if (programMismatchMessages.Count > 0)
            {
                // For example, 3 differing rows and 1 slot with different row counts give "任务: 3
                // 行指令不一致，1 个槽行数不一致。", followed by the detail messages joined with "；".
                var summary = $"任务: {mismatchedProgramRowCount} 行指令不一致";
                if (rowCountMismatchSlotCount > 0)
                {
                    summary += $"，{rowCountMismatchSlotCount} 个槽行数不一致";
                }
                messages.Add(summary + "。" + string.Join("；", programMismatchMessages));
            }

            // _programPoints already holds the MCU points here, so local labels are written onto
            // them where the coordinates agree.
            ApplyProjectDefaultPointLabels(
                model.Points,
                _programPoints,
                out var matchedPointLabels,
                out var mismatchedPointLabels);
            if (mismatchedPointLabels > 0)
            {
                messages.Add($"点阵: {matchedPointLabels} 行已加载本地 Label；{mismatchedPointLabels} 行与本地文件不一致，已保留 MCU 点阵并将 Label 标红");
            }
        }
        else
        {
            // If the program read failed, matchedProgramSlots stays empty. Display names are still
            // applied below, but no slot name is taken from the file.
            messages.Add("任务/点阵: MCU 读取未完成，已跳过本地标签、槽名和点阵比对");
        }

        // The system config is only compared, never loaded from the file. If the current inputs
        // cannot be read, that counts as a mismatch. When systemConfigOk is false and the file has
        // settings, no message is added.
        if (systemConfigOk && model.SystemSettings.HasValue)
        {
            if (!TryReadMotionSystemConfigInputs(out var mcuConfig, out _) ||
                !AreMotionSystemConfigsIdentical(model.SystemSettings.Value, mcuConfig))
            {
                messages.Add("系统配置: 与 MCU 读取结果不一致，已保留 MCU 读取配置，未加载本地配置");
            }
        }
        else if (!model.SystemSettings.HasValue)
        {
            messages.Add("系统配置: config_default 中没有系统配置");
        }

        // A file without a DisplayNames section leaves the current display names as they are.
        if (model.DisplayNames is not null)
        {
            ApplyProjectDefaultDisplayNames(model.DisplayNames, matchedProgramSlots);
        }
        else
        {
            messages.Add("数据字典: config_default 中没有数据字典");
        }

        // Refreshes every view that depends on names, labels and mismatch sets. Each slot's UI
        // state is re-applied so that the flagged slots show up.
        ApplyDisplayNames();
        PopulateDisplayNameTree();
        LoadProgramSlotIntoUi(_activeProgramIndex);
        UpdateProgramGroupTitles();
        for (var slotIndex = 0; slotIndex < ProgramSlotCount; slotIndex++)
        {
            ApplyProgramSlotUiState(slotIndex);
        }

        UpdateProgramUsageMonitor();

        return string.Join(Environment.NewLine, messages);
    }

    /// <summary>
    /// Walks the file's slot items and lays each one over the MCU slot at the same ProgramIndex.
    /// The slot takes the local name, and each overlapping row takes the local label. Rows whose
    /// normalized types differ are recorded in the mismatch sets. Slots missing from the file keep
    /// their names and labels and stay out of matchedProgramSlots. If the file repeats an index,
    /// the later item's name, labels and row set win, while the counts add up for both.
    /// </summary>
    private void ApplyProjectDefaultProgramMetadata(
        ProgramFileModel model,
        HashSet<int> matchedProgramSlots,
        out int matchedCount,
        out int mismatchedRowCount,
        out int rowCountMismatchCount,
        List<string> mismatchMessages)
    {
        const int maxListedMismatches = 20;
        matchedCount = 0;
        mismatchedRowCount = 0;
        rowCountMismatchCount = 0;
        foreach (var slotItem in model.Programs ?? Enumerable.Empty<ProgramSlotFileItem>())
        {
            var slotIndex = slotItem.ProgramIndex;
            // Indexes outside the slot range are skipped without a message.
            if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
            {
                continue;
            }

            // Builds a normalized slot from the file item so that both sides are compared in the
            // same normalized form.
            var localSlot = BuildProgramSlotModelFromFileItem(slotItem, slotIndex);
            var mcuSlot = _programSlots[slotIndex];
            NormalizeProgramSlotModel(mcuSlot);
            // The slot name comes from the file even when the instructions differ.
            mcuSlot.Name = NormalizeProgramSlotName(slotIndex, localSlot.Name);
            HashSet<int> mismatchedRowsForSlot = [];

            // Only rows present on both sides are compared. For example, with 5 MCU rows and 3
            // local rows, rows 0 to 2 are compared and labelled, while rows 3 and 4 keep their MCU
            // labels and the slot is flagged for a row-count mismatch below.
            var comparableRows = Math.Min(mcuSlot.Operations.Count, localSlot.Operations.Count);
            for (var rowIndex = 0; rowIndex < comparableRows; rowIndex++)
            {
                // The label is copied before the comparison, so a row whose instruction differs
                // still takes the local label and is then recorded as mismatched.
                mcuSlot.Operations[rowIndex].Label = localSlot.Operations[rowIndex].Label ?? string.Empty;
                if (!AreProgramOperationsInstructionIdentical(
                        localSlot.Operations[rowIndex],
                        mcuSlot.Operations[rowIndex]))
                {
                    mismatchedRowsForSlot.Add(rowIndex);
                    mismatchedRowCount++;
                    // One cap of 20 covers both the per-row messages and the row-count messages.
                    // The overflow note counts rows only. For example, with 25 differing rows the
                    // note reads "另有 5 行".
                    if (mismatchMessages.Count < maxListedMismatches)
                    {
                        var localType = NormalizeProgramOperationType(localSlot.Operations[rowIndex].Type);
                        var mcuType = NormalizeProgramOperationType(mcuSlot.Operations[rowIndex].Type);
                        mismatchMessages.Add($"{GetProgramSlotStatusName(slotIndex)} 第 {rowIndex + 1} 行: 本地 {localType}, MCU {mcuType}");
                    }
                }
                else
                {
                    matchedCount++;
                }
            }

            // A row-count difference flags the whole slot but adds no row indexes to the row set.
            if (mcuSlot.Operations.Count != localSlot.Operations.Count)
            {
                rowCountMismatchCount++;
                _programLabelMismatchSlots.Add(slotIndex);
                if (mismatchMessages.Count < maxListedMismatches)
                {
                    mismatchMessages.Add(
                        $"{GetProgramSlotStatusName(slotIndex)} 行数不一致: 本地 {localSlot.Operations.Count} 行, MCU {mcuSlot.Operations.Count} 行");
                }
            }

            if (mismatchedRowsForSlot.Count > 0)
            {
                _programLabelMismatchRowsBySlot[slotIndex] = mismatchedRowsForSlot;
                _programLabelMismatchSlots.Add(slotIndex);
            }

            // Stores the updated slot back in its position and marks the slot as matched, so its
            // display name can be taken from the file.
            _programSlots[slotIndex] = mcuSlot;
            matchedProgramSlots.Add(slotIndex);
        }

        // The overflow note is added after the cap, so the list can end up with 21 entries.
        if (mismatchedRowCount > maxListedMismatches)
        {
            mismatchMessages.Add($"另有 {mismatchedRowCount - maxListedMismatches} 行指令不一致未列出");
        }
    }

    /// <summary>
    /// Rebuilds an editor slot from a file item. Each row starts from the defaults for its type,
    /// and a null type becomes an empty string. File parameters then overwrite or add keys;
    /// defaults the file lacks are kept, and null values become empty strings. A null Operations
    /// list gives a slot with no rows.
    /// </summary>
    private static ProgramSlotModel BuildProgramSlotModelFromFileItem(ProgramSlotFileItem slotItem, int fallbackSlotIndex)
    {
        ProgramSlotModel slotModel = new()
        {
            Name = NormalizeProgramSlotName(fallbackSlotIndex, slotItem.Name)
        };

        if (slotItem.Operations is not null)
        {
            foreach (var operation in slotItem.Operations)
            {
                var row = CreateDefaultProgramOperationModel(operation.Type ?? string.Empty);
                row.Label = operation.Label ?? string.Empty;
                if (operation.Parameters is not null)
                {
                    foreach (var parameter in operation.Parameters)
                    {
                        row.Parameters[parameter.Key] = parameter.Value ?? string.Empty;
                    }
                }
                slotModel.Operations.Add(row);
            }
        }

        NormalizeProgramSlotModel(slotModel);
        return slotModel;
    }

    /// <summary>
    /// Normalizes both slots in place, so callers see their arguments changed. Slots match only
    /// when they have the same number of rows and each row's normalized type is equal; parameters
    /// and labels are not compared.
    /// </summary>
    private static bool AreProgramSlotsInstructionIdentical(ProgramSlotModel localSlot, ProgramSlotModel mcuSlot)
    {
        NormalizeProgramSlotModel(localSlot);
        NormalizeProgramSlotModel(mcuSlot);

        if (localSlot.Operations.Count != mcuSlot.Operations.Count)
        {
            return false;
        }

        for (var rowIndex = 0; rowIndex < localSlot.Operations.Count; rowIndex++)
        {
            if (!AreProgramOperationsInstructionIdentical(
                    localSlot.Operations[rowIndex],
                    mcuSlot.Operations[rowIndex]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the normalized type is compared. Two rows of the same type with different parameters
    /// count as identical.
    /// </summary>
    private static bool AreProgramOperationsInstructionIdentical(
        ProgramOperationRowModel localOperation,
        ProgramOperationRowModel mcuOperation)
    {
        return string.Equals(
            NormalizeProgramOperationType(localOperation.Type),
            NormalizeProgramOperationType(mcuOperation.Type),
            StringComparison.Ordinal);
    }

    /// <summary>
    /// A null list counts as empty, so null and an empty list are equal. Points are compared by
    /// position on X, Y, Z and R with exact equality, and labels are ignored.
    /// </summary>
    private static bool AreProgramPointsIdentical(
        IReadOnlyList<ProgramPointFileItem>? localPoints,
        IReadOnlyList<ProgramPointFileItem>? mcuPoints)
    {
        var localCount = localPoints?.Count ?? 0;
        var mcuCount = mcuPoints?.Count ?? 0;
        if (localCount != mcuCount)
        {
            return false;
        }

        for (var pointIndex = 0; pointIndex < localCount; pointIndex++)
        {
            var localPoint = localPoints![pointIndex];
            var mcuPoint = mcuPoints![pointIndex];
            if (localPoint.X != mcuPoint.X ||
                localPoint.Y != mcuPoint.Y ||
                localPoint.Z != mcuPoint.Z ||
                localPoint.R != mcuPoint.R)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Walks the MCU points. A local label is applied only when a local point exists at the same
    /// index with exactly equal X, Y, Z and R. Otherwise the index goes into the mismatch rows and
    /// the MCU label stays. Extra local points are counted as mismatched but add no rows, since
    /// there is no grid row to mark. For example, 4 local points against 3 matching MCU points
    /// gives 3 matched, 1 mismatched and no rows marked.
    /// </summary>
    private void ApplyProjectDefaultPointLabels(
        IReadOnlyList<ProgramPointFileItem>? localPoints,
        IReadOnlyList<ProgramPointFileItem> mcuPoints,
        out int matchedLabelCount,
        out int mismatchedLabelCount)
    {
        matchedLabelCount = 0;
        mismatchedLabelCount = 0;
        // Cleared here as well, so ReadProgramPointsFromMcu starts without stale point highlights.
        _programPointLabelMismatchRows.Clear();

        var localCount = localPoints?.Count ?? 0;
        for (var pointIndex = 0; pointIndex < mcuPoints.Count; pointIndex++)
        {
            var mcuPoint = mcuPoints[pointIndex];
            if (pointIndex < localCount &&
                localPoints![pointIndex].X == mcuPoint.X &&
                localPoints[pointIndex].Y == mcuPoint.Y &&
                localPoints[pointIndex].Z == mcuPoint.Z &&
                localPoints[pointIndex].R == mcuPoint.R)
            {
                mcuPoint.Label = localPoints[pointIndex].Label ?? string.Empty;
                matchedLabelCount++;
            }
            else
            {
                _programPointLabelMismatchRows.Add(pointIndex);
                mismatchedLabelCount++;
            }
        }

        if (localCount > mcuPoints.Count)
        {
            mismatchedLabelCount += localCount - mcuPoints.Count;
        }
    }

    /// <summary>
    /// The settings are a value type, since the caller reads them through HasValue and Value. The
    /// ref calls therefore normalize local copies only. Both sides are brought to the same form,
    /// serialized with the same options and compared as ordinal strings, so any difference in any
    /// field makes them unequal.
    /// </summary>
    private static bool AreMotionSystemConfigsIdentical(
        MotionSystemConfigModel localConfig,
        MotionSystemConfigModel mcuConfig)
    {
        ImportLegacyPhysicalButtonFields(ref localConfig);
        ImportLegacyPhysicalButtonFields(ref mcuConfig);
        NormalizeMotorDefaultRates(ref localConfig);
        NormalizeMotorDefaultRates(ref mcuConfig);
        System.Text.Json.JsonSerializerOptions options = new()
        {
            IncludeFields = true
        };
        var localJson = System.Text.Json.JsonSerializer.Serialize(localConfig, options);
        var mcuJson = System.Text.Json.JsonSerializer.Serialize(mcuConfig, options);
        return string.Equals(localJson, mcuJson, StringComparison.Ordinal);
    }

    /// <summary>
    /// Starts from a copy of the local display names but replaces the Programs map with a copy of
    /// the current one. Then, for each slot matched from the file, the local "Program{n}" entry is
    /// applied. For example, with slots {0, 2} matched, Program0 and Program2 come from the file
    /// and Program1 keeps its current name. Missing defaults are filled in at the end.
    /// </summary>
    private void ApplyProjectDefaultDisplayNames(DisplayNameConfig localDisplayNames, HashSet<int> matchedProgramSlots)
    {
        var mergedDisplayNames = CloneDisplayNameConfig(localDisplayNames);
        // The copied map compares keys case-insensitively, whatever comparer the current map uses.
        mergedDisplayNames.Programs = new Dictionary<string, string>(displayNames.Programs, StringComparer.OrdinalIgnoreCase);

        foreach (var slotIndex in matchedProgramSlots)
        {
            var key = $"Program{slotIndex}";
            if (localDisplayNames.Programs.TryGetValue(key, out var slotName))
            {
                mergedDisplayNames.Programs[key] = slotName;
            }
        }

        displayNames = mergedDisplayNames;
        EnsureDisplayNameDefaults(displayNames);
    }

    /// <summary>
    /// Downloads every slot in order: build the image, send it, read it back and verify. The loop
    /// stops at the first failure, and slots already written stay on the MCU. Empty slots need
    /// confirmation first, unless the caller turns that off.
    /// </summary>
    private bool DownloadAllProgramSlotsToMcu(bool confirmEmptySlots = true)
    {
        SetProgramTransferBusy(true);
        try
        {
            SaveActiveProgramSlotFromUi();
            if (confirmEmptySlots && !ConfirmEmptyProgramSlotDownloads(Enumerable.Range(0, ProgramSlotCount)))
            {
                SetStatus("全部任务下载已取消: 存在空任务");
                return false;
            }

            // Runs only after confirmation, so a cancelled download leaves running tasks alone.
            StopProgramTasksBeforeStorageWrite();
            for (var slotIndex = 0; slotIndex < ProgramSlotCount; slotIndex++)
            {
                SetStatus($"下载任务进度: {slotIndex + 1}/{ProgramSlotCount}");
                if (!TryBuildProgramSlotImage(_programSlots[slotIndex], out var image, out var error))
                {
                    var slotName = GetProgramSlotStatusName(slotIndex);
                    MessageBox.Show(slotName + "下载编译失败: " + error);
                    SetStatus(slotName + " image build failed: " + error);
                    return false;
                }
                if (!TrySendProgramSlotImage(slotIndex, image))
                {
                    SetStatus(GetProgramSlotStatusName(slotIndex) + " download failed");
                    return false;
                }
                if (!TryVerifyProgramSlotImage(slotIndex, image, out var verifyError))
                {
                    var slotName = GetProgramSlotStatusName(slotIndex);
                    MessageBox.Show(slotName + "下载后回读校验失败: " + verifyError);
                    SetStatus(slotName + " verify failed: " + verifyError);
                    return false;
                }
            }
            SetStatus($"全部任务已下载到MCU: {ProgramSlotCount}个槽位");
            return true;
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Reads the global point table first, then every slot, and updates the startup progress bar
    /// along the way. A point table that fails to read or parse is skipped without any status, and
    /// the slot reads go on. Returns true once connected, even if every slot comes back empty.
    /// </summary>
    private bool ReadAllProgramSlotsFromMcu(bool confirmEmptyPointOverwrite = true, bool showMessageOnDisconnected = true)
    {
        SetProgramTransferBusy(true);
        try
        {
            if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
            {
                if (showMessageOnDisconnected)
                {
                    MessageBox.Show("机器未连接，无法读取全部任务");
                }
                SetStatus("全部任务读取失败: 机器未连接");
                return false;
            }

            // Saves the active slot from the editor first, so its name and labels are in memory
            // before they are carried over onto the data that is read.
            SaveActiveProgramSlotFromUi();
            var successCount = 0;
            var emptyCount = 0;
            UpdateStartupLoadProgress(
                StartupText("正在读取全局点表...", "Reading global point table..."),
                StartupLoadProgramProgressStart,
                StartupText("点表", "Point table"));
            if (TryReadGlobalPointTableImageBytes(out var pointTablePayload, out var error))
            {
                List<ProgramPointFileItem> points = [];
                if (TryParseProgramPointTable(pointTablePayload, 0, (uint)pointTablePayload.Length, points, out error))
                {
                    // The return value is ignored. If the user declines to overwrite with an empty
                    // table, the local points stay and the progress still advances.
                    ApplyProgramPointsReadFromMcu(points, "读取全部任务", confirmEmptyPointOverwrite);
                    UpdateStartupLoadProgress(
                        StartupText("全局点表读取完成", "Global point table read complete"),
                        StartupLoadSlotProgressStart,
                        StartupText($"{points.Count}点", $"{points.Count} points"));
                }
            }

            for (var slotIndex = 0; slotIndex < ProgramSlotCount; slotIndex++)
            {
                SetStatus(StartupText(
                    $"读取任务进度: {slotIndex + 1}/{ProgramSlotCount}",
                    $"Task read progress: {slotIndex + 1}/{ProgramSlotCount}"));
                UpdateStartupLoadProgress(
                    StartupText("正在读取任务...", "Reading tasks..."),
                    ScaleProgress(StartupLoadSlotProgressStart, StartupLoadProgramProgressEnd, slotIndex, ProgramSlotCount),
                    $"{slotIndex + 1}/{ProgramSlotCount} {GetProgramSlotStatusName(slotIndex)}");
                if (!TryReadProgramSlotImageWithRetry(slotIndex, out var slot, out error))
                {
                    // A failed read is replaced by a default slot and counted as empty, so a
                    // transfer error and a truly empty slot look the same here.
                    slot = CreateDefaultProgramSlotModel();
                    SetStatus(StartupText(
                        GetProgramSlotStatusName(slotIndex) + "为空",
                        GetProgramSlotStatusName(slotIndex) + " is empty"));
                    emptyCount++;
                }
                else
                {
                    successCount++;
                }

                // Row labels that still apply are carried over. The slot name always comes from
                // the in-memory slot, and the slot's own point list is cleared because points live
                // in the global table.
                PreserveMatchingProgramOperationLabels(_programSlots[slotIndex], slot);
                slot.Name = _programSlots[slotIndex].Name;
                slot.Points.Clear();
                _programSlots[slotIndex] = slot;
                UpdateProgramSlotUiStateFromContent(slotIndex);
                UpdateStartupLoadProgress(
                    StartupText("正在读取任务...", "Reading tasks..."),
                    ScaleProgress(StartupLoadSlotProgressStart, StartupLoadProgramProgressEnd, slotIndex + 1, ProgramSlotCount),
                    $"{slotIndex + 1}/{ProgramSlotCount} {GetProgramSlotStatusName(slotIndex)}");
            }

            LoadProgramSlotIntoUi(_activeProgramIndex);
            // The monitor page's test grid is saved back over the test slot on every edit, so it
            // must show what was just read.
            LoadInstructionTestSlotIntoGrid();
            UpdateProgramGroupTitles();
            SetStatus(StartupText(
                $"全部读取完成: 有内容 {successCount}/{ProgramSlotCount}，空任务 {emptyCount}",
                $"Read all complete: populated {successCount}/{ProgramSlotCount}, empty tasks {emptyCount}"));
            return true;
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Pending editor edits are committed before the slot is saved from the editor, so the download
    /// sees them. Then it uses the same confirm, stop, build, send and verify order as the download
    /// of all slots.
    /// </summary>
    private bool DownloadActiveProgramSlotToMcu(bool confirmEmptySlot = true)
    {
        CommitProgramEditorEdits();
        SaveActiveProgramSlotFromUi();
        SetProgramTransferBusy(true);
        try
        {
            if (confirmEmptySlot && !ConfirmEmptyProgramSlotDownloads([_activeProgramIndex]))
            {
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "下载已取消: 本地任务为空");
                return false;
            }

            StopProgramTasksBeforeStorageWrite();
            SetStatus($"下载任务进度: {_activeProgramIndex + 1}/{ProgramSlotCount}");
            if (!TryBuildProgramSlotImage(_programSlots[_activeProgramIndex], out var image, out var error))
            {
                MessageBox.Show(GetProgramSlotStatusName(_activeProgramIndex) + "下载编译失败: " + error);
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + " image build failed: " + error);
                return false;
            }

            if (!TrySendProgramSlotImage(_activeProgramIndex, image))
            {
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + " download failed");
                return false;
            }

            if (!TryVerifyProgramSlotImage(_activeProgramIndex, image, out var verifyError))
            {
                MessageBox.Show(GetProgramSlotStatusName(_activeProgramIndex) + "下载后回读校验失败: " + verifyError);
                SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + " verify failed: " + verifyError);
                return false;
            }

            SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "已下载到MCU");
            return true;
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Reads the active slot once, without the retry used when reading all slots. Unlike that path,
    /// a failure shows an error and leaves the in-memory slot unchanged.
    /// </summary>
    private bool ReadActiveProgramSlotFromMcu()
    {
        SetProgramTransferBusy(true);
        try
        {
            if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
            {
                MessageBox.Show(StartupText("机器未连接，无法读取当前任务", "Machine is not connected. Cannot read the current task."));
                SetStatus(StartupText("当前任务读取失败: 机器未连接", "Current task read failed: machine is not connected"));
                return false;
            }

            SaveActiveProgramSlotFromUi();
            SetStatus(StartupText(
                $"读取任务进度: {_activeProgramIndex + 1}/{ProgramSlotCount}",
                $"Task read progress: {_activeProgramIndex + 1}/{ProgramSlotCount}"));
            if (!TryReadProgramSlotImage(_activeProgramIndex, out var slot, out var readError))
            {
                MessageBox.Show(StartupText(
                    $"{GetProgramSlotStatusName(_activeProgramIndex)}读取失败: {readError}",
                    $"{GetProgramSlotStatusName(_activeProgramIndex)} read failed: {readError}"));
                SetStatus(StartupText(
                    $"{GetProgramSlotStatusName(_activeProgramIndex)}读取失败: {readError}",
                    $"{GetProgramSlotStatusName(_activeProgramIndex)} read failed: {readError}"));
                return false;
            }

            PreserveMatchingProgramOperationLabels(_programSlots[_activeProgramIndex], slot);
            slot.Name = _programSlots[_activeProgramIndex].Name;
            slot.Points.Clear();
            _programSlots[_activeProgramIndex] = slot;
            UpdateProgramSlotUiStateFromContent(_activeProgramIndex);
            LoadProgramSlotIntoUi(_activeProgramIndex);
            SetStatus(GetProgramSlotStatusName(_activeProgramIndex) + "已从MCU读取");
            return true;
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Collects the names of the empty slots among the given indexes and skips any index out of
    /// range. With no empty slots it returns true without a dialog.
    /// </summary>
    private bool ConfirmEmptyProgramSlotDownloads(IEnumerable<int> slotIndexes)
    {
        List<string> emptySlotNames = [];
        foreach (var slotIndex in slotIndexes)
        {
            if (slotIndex < 0 || slotIndex >= ProgramSlotCount)
            {
                continue;
            }

            if (IsProgramSlotEmpty(_programSlots[slotIndex]))
            {
                emptySlotNames.Add(GetProgramSlotStatusName(slotIndex));
            }
        }

        return ConfirmDownloadWillClearMcuConfigs(emptySlotNames);
    }

    /// <summary>
    /// Returns true at once for an empty list. Otherwise it shows one wording for a single config
    /// and a bulleted list for several. No is the default button, so pressing Enter does not
    /// confirm the clearing; only Yes returns true.
    /// </summary>
    private bool ConfirmDownloadWillClearMcuConfigs(IReadOnlyList<string> configNames)
    {
        if (configNames.Count == 0)
        {
            return true;
        }

        var message = configNames.Count == 1
            ? $"本地{configNames[0]}为空，下载后将会清空MCU中的{configNames[0]}配置。\r\n是否继续？"
            : "以下本地配置为空，下载后将会清空MCU中的对应配置：\r\n\r\n- " + string.Join("\r\n- ", configNames) + "\r\n\r\n是否继续？";
        return MessageBox.Show(
            message,
            "确认下载空配置",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button2) == DialogResult.Yes;
    }

    /// <summary>
    /// Reads and parses the global point table, loads it with a prompt if the MCU table is empty,
    /// and then applies labels from config_default.json when it loads. A file that cannot be loaded
    /// is ignored without a message, and the points then carry no local labels.
    /// </summary>
    private bool ReadProgramPointsFromMcu()
    {
        SetProgramTransferBusy(true);
        try
        {
            if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
            {
                MessageBox.Show("机器未连接，无法读取点阵");
                SetStatus("点阵读取失败: 机器未连接");
                return false;
            }

            List<ProgramPointFileItem> points = [];
            // Short-circuits: parsing runs only after a successful read, and error holds whichever
            // step failed.
            if (!TryReadGlobalPointTableImageBytes(out var payload, out var error) ||
                !TryParseProgramPointTable(payload, 0, (uint)payload.Length, points, out error))
            {
                SetStatus("点阵读取失败: " + error);
                return false;
            }

            if (!ApplyProgramPointsReadFromMcu(points, "读取MCU点阵"))
            {
                SetStatus("点阵读取已取消: MCU为空，保留本地点阵");
                return false;
            }

            var localModel = LoadProjectDefaultFileModel(out _);
            if (localModel?.Points is not null)
            {
                ApplyProjectDefaultPointLabels(
                    localModel.Points,
                    _programPoints,
                    out var matchedLabelCount,
                    out var mismatchedLabelCount);
                // The grid is loaded a second time so that it shows the labels just applied.
                LoadProgramPointsIntoUi();
                SetStatus(mismatchedLabelCount == 0
                    ? $"全局点阵已从MCU读取: {_programPoints.Count}点，已加载 {matchedLabelCount} 个本地 Label"
                    : $"全局点阵已从MCU读取: {_programPoints.Count}点，{matchedLabelCount} 个 Label 已加载，{mismatchedLabelCount} 行不一致已标红");
                return true;
            }

            SetStatus($"全局点阵已从MCU读取: {_programPoints.Count}点");
            return true;
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Saves editor points first so that the count in the prompt reflects unsaved edits. The prompt
    /// appears only when the MCU table is empty and the local one is not. Declining reloads the
    /// grid from the kept points and returns false. Otherwise all points are replaced.
    /// </summary>
    private bool ApplyProgramPointsReadFromMcu(
        IReadOnlyList<ProgramPointFileItem> pointsToLoad,
        string actionName,
        bool confirmEmptyOverwrite = true)
    {
        SaveProgramPointsFromUi();
        if (confirmEmptyOverwrite && pointsToLoad.Count == 0 && _programPoints.Count > 0)
        {
            if (MessageBox.Show(
                    $"MCU点表为空(0点)，本地当前有 {_programPoints.Count} 个点。\r\n是否用MCU空点表覆盖本地点表？",
                    actionName,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                LoadProgramPointsIntoUi();
                return false;
            }
        }

        ReplaceProgramPoints(pointsToLoad);
        LoadProgramPointsIntoUi();
        return true;
    }

    /// <summary>
    /// Sets the busy flag around DownloadProgramPointsToMcuCore and clears it even if the core
    /// throws.
    /// </summary>
    private bool DownloadProgramPointsToMcu(bool confirmEmptyPointTable = true)
    {
        SetProgramTransferBusy(true);
        try
        {
            return DownloadProgramPointsToMcuCore(confirmEmptyPointTable);
        }
        finally
        {
            SetProgramTransferBusy(false);
        }
    }

    /// <summary>
    /// Checks the connection, saves editor points and asks before downloading an empty table. It
    /// then stops tasks, builds, sends and verifies the point image. Each failure sets a status,
    /// shows a message box for build and verify errors, and returns false.
    /// </summary>
    private bool DownloadProgramPointsToMcuCore(bool confirmEmptyPointTable = true)
    {
        if (serial is null || !serial.IsPortOpen || !serial.IsConnected)
        {
            MessageBox.Show("机器未连接，无法下载点阵");
            SetStatus("点阵下载失败: 机器未连接");
            return false;
        }

        SaveProgramPointsFromUi();
        if (confirmEmptyPointTable &&
            _programPoints.Count == 0 &&
            !ConfirmDownloadWillClearMcuConfigs(["点阵"]))
        {
            SetStatus("点阵下载已取消: 本地点阵为空");
            return false;
        }

        StopProgramTasksBeforeStorageWrite();
        if (!TryBuildGlobalPointTableImage(out var pointTableImage, out var buildError))
        {
            MessageBox.Show("点阵下载编译失败: " + buildError);
            SetStatus("Point table build failed: " + buildError);
            return false;
        }

        SetStatus($"下载全局点阵: {_programPoints.Count}点");
        if (!TrySendGlobalPointTableImage(pointTableImage))
        {
            SetStatus("Point table download failed");
            return false;
        }

        if (!TryVerifyGlobalPointTableImage(pointTableImage, out var verifyError))
        {
            MessageBox.Show("点阵下载后回读校验失败: " + verifyError);
            SetStatus("Point table verify failed: " + verifyError);
            return false;
        }

        SetStatus($"全局点阵已下载到MCU: {_programPoints.Count}点");
        return true;
    }
}
