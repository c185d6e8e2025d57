/*
 * Reads and writes the form's JSON settings files: display-name configuration, the project default
 * program model, the UI language setting and the UI text resources. Loaders either return null on
 * failure or, like TryLoadProjectDefaultModelForSectionUpdate, report failure with an error
 * message. Language state lives in _uiLanguage, and UI text lives in the shared uiTextResources
 * dictionary. LoadUiTextResources builds that dictionary in a fixed order: built-in texts, the
 * main resource file, migration and control defaults, then a custom override file. It then writes
 * the merged result back to the main resource file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Accepts two layouts: the config nested under a "DisplayNames" key, or placed directly at
        /// the root. It returns null when neither is found. Nothing here catches exceptions, so
        /// read or parse errors reach the caller.
        /// </summary>
        private DisplayNameConfig LoadDisplayNamesFromConfigFile(string filePath)
        {
            string json = File.ReadAllText(filePath);
            using JsonDocument document = JsonDocument.Parse(json);
            // Group and name keys match the properties whatever their letter case, as the
            // section lookup below does.
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            // A DisplayNames key whose value is null is not deserialized; the code falls through
            // to the check for the flat layout.
            if (TryGetJsonProperty(document.RootElement, "DisplayNames", out JsonElement displayNames)
                && displayNames.ValueKind != JsonValueKind.Null
                && displayNames.ValueKind != JsonValueKind.Undefined)
            {
                return JsonSerializer.Deserialize<DisplayNameConfig>(displayNames.GetRawText(), options);
            }

            // Flat layout: if any of these keys appears at the root, the whole document is
            // deserialized as the config.
            if (TryGetJsonProperty(document.RootElement, "X", out _)
                || TryGetJsonProperty(document.RootElement, "Y", out _)
                || TryGetJsonProperty(document.RootElement, "M", out _)
                || TryGetJsonProperty(document.RootElement, "Programs", out _)
                || TryGetJsonProperty(document.RootElement, "Variables", out _))
            {
                return JsonSerializer.Deserialize<DisplayNameConfig>(json, options);
            }

            return null;
        }

        /// <summary>
        /// Compares names ignoring case and returns the first match, so {"displaynames": …} is
        /// found when looking up "DisplayNames". Any element that is not an object, such as an
        /// array, yields false.
        /// </summary>
        private static bool TryGetJsonProperty(JsonElement element, string propertyName, out JsonElement value)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        value = property.Value;
                        return true;
                    }
                }
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Lenient loader: a missing file, a null deserialization result or any exception all give
        /// null, so the caller cannot tell them apart. Any model it returns has non-null Programs
        /// and Points lists.
        /// </summary>
        private ProgramFileModel LoadProjectDefaultModelFromSpecificFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                // IncludeFields lets public fields, not just properties, be filled from the JSON.
                var options = new JsonSerializerOptions { IncludeFields = true };
                ProgramFileModel model = JsonSerializer.Deserialize<ProgramFileModel>(json, options);
                if (model == null)
                {
                    return null;
                }

                if (model.Programs == null) model.Programs = new List<ProgramSlotFileItem>();
                if (model.Points == null) model.Points = new List<ProgramPointFileItem>();
                return model;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Strict loader for saves: every failure returns false together with an error message
        /// naming the file. It still hands back an empty ProgramFileModel instead of null. Callers
        /// should stop the save on false rather than use that placeholder.
        /// </summary>
        private bool TryLoadProjectDefaultModelForSectionUpdate(string filePath, out ProgramFileModel model, out string error)
        {
            error = string.Empty;
            if (!File.Exists(filePath))
            {
                model = new ProgramFileModel();
                error = "未找到 " + Path.GetFileName(filePath) + "，已取消保存，避免只生成单独配置段";
                return false;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                var options = new JsonSerializerOptions { IncludeFields = true };
                // Throws from reading or from malformed JSON reach the catch, and the exception
                // text is added to the error.
                model = JsonSerializer.Deserialize<ProgramFileModel>(json, options);
                if (model == null)
                {
                    model = new ProgramFileModel();
                    error = Path.GetFileName(filePath) + " 文件为空或格式不正确，已取消保存，避免覆盖其他配置段";
                    return false;
                }

                if (model.Programs == null) model.Programs = new List<ProgramSlotFileItem>();
                if (model.Points == null) model.Points = new List<ProgramPointFileItem>();
                return true;
            }
            catch (Exception ex)
            {
                model = new ProgramFileModel();
                error = Path.GetFileName(filePath) + " 读取失败: " + ex.Message + "，已取消保存，避免覆盖其他配置段";
                return false;
            }
        }

        private string GetUiSettingsFilePath()
        {
            return Path.Combine(dataDir, UiSettingsFileName);
        }

        /// <summary>
        /// Chinese is the default. A missing file is created holding that default. A file that is
        /// unreadable or has an unrecognized language code keeps Chinese and is not rewritten.
        /// </summary>
        private void LoadUiSettings()
        {
            _uiLanguage = UiLanguage.Chinese;

            string filePath = GetUiSettingsFilePath();
            if (!File.Exists(filePath))
            {
                // This save runs outside the try, so a write failure propagates from
                // LoadUiSettings.
                SaveUiSettings();
                return;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                UiSettingsConfig config = JsonSerializer.Deserialize<UiSettingsConfig>(json);
                if (config != null && TryParseUiLanguage(config.Language, out UiLanguage loadedLanguage))
                {
                    _uiLanguage = loadedLanguage;
                }
            }
            catch
            {
                _uiLanguage = UiLanguage.Chinese;
            }
        }

        /// <summary>
        /// Overwrites the settings file with indented JSON that stores the current language as a
        /// code. IO errors propagate.
        /// </summary>
        private void SaveUiSettings()
        {
            var config = new UiSettingsConfig
            {
                Language = UiLanguageToCode(_uiLanguage)
            };

            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(config, options);
            File.WriteAllText(GetUiSettingsFilePath(), json);
        }

        private string GetUiTextResourceFilePath()
        {
            return Path.Combine(dataDir, UiTextResourceFileName);
        }

        /// <summary>
        /// Uses AppPaths.DataDirectory, whereas the main resource file path is built from the
        /// instance field dataDir.
        /// </summary>
        private static string GetUiTextCustomFilePath()
        {
            return Path.Combine(AppPaths.DataDirectory, UiTextCustomFileName);
        }

        /// <summary>
        /// Order matters. The custom file is read last with clearOnError false, so its entries
        /// replace same-key entries from every earlier step, and a broken custom file leaves the
        /// merged set untouched. The final save copies those custom entries into the main resource
        /// file.
        /// </summary>
        private void LoadUiTextResources()
        {
            // Keys are case-sensitive because the comparer is ordinal.
            uiTextResources = new Dictionary<string, UiTextEntry>(StringComparer.Ordinal);
            EnsureBuiltInUiTextResources();

            LoadUiTextResourceFile(GetUiTextResourceFilePath(), clearOnError: true);
            // Built-ins are ensured again after the file load, because a failed load may have
            // cleared the dictionary.
            EnsureBuiltInUiTextResources();
            MigrateUiTextResources();
            EnsureUiTextDefaultsFromControl(this);
            LoadUiTextResourceFile(GetUiTextCustomFilePath(), clearOnError: false);
            EnforceCurrentTaskButtonUiText();
            SaveUiTextResources();
        }

        private void LoadUiTextResourceFile(string filePath, bool clearOnError)
        {
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                string json = File.ReadAllText(filePath);
                Dictionary<string, UiTextEntry> loaded = JsonSerializer.Deserialize<Dictionary<string, UiTextEntry>>(json);
                if (loaded != null)
                {
                    foreach (KeyValuePair<string, UiTextEntry> pair in loaded)
                    {
                        // Blank keys and null entries are skipped. Null text fields are stored as
                        // empty strings.
                        if (string.IsNullOrWhiteSpace(pair.Key) || pair.Value == null)
                        {
                            continue;
                        }

                        // An entry from the file replaces any existing entry with the same key as
                        // a whole; the loaded object is copied rather than kept.
                        uiTextResources[pair.Key] = new UiTextEntry
                        {
                            Name = pair.Value.Name ?? string.Empty,
                            Zh = pair.Value.Zh ?? string.Empty,
                            En = pair.Value.En ?? string.Empty,
                            Pt = pair.Value.Pt ?? string.Empty
                        };
                    }
                }
            }
            catch
            {
                // For the main file, a parse failure resets the dictionary to built-ins only. For
                // the custom file, whatever was already loaded stays.
                if (clearOnError)
                {
                    uiTextResources.Clear();
                    EnsureBuiltInUiTextResources();
                }
            }
        }

        private void SaveUiTextResources()
        {
            // Keys are added in ordinal order. Name is recomputed from the texts, so any Name read
            // from a file is not kept.
            Dictionary<string, UiTextEntry> ordered = uiTextResources
                .OrderBy(pair => pair.Key, StringComparer.Ordinal)
                .ToDictionary(pair => pair.Key, pair => new UiTextEntry
                {
                    Name = GetUiTextEntryName(pair.Value),
                    Zh = pair.Value.Zh ?? string.Empty,
                    En = pair.Value.En ?? string.Empty,
                    Pt = pair.Value.Pt ?? string.Empty
                }, StringComparer.Ordinal);

            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };

            string json = JsonSerializer.Serialize(ordered, options);
            File.WriteAllText(GetUiTextResourceFilePath(), json);
        }

        /// <summary>
        /// Prefers Chinese, then English. For example, Zh "  " with En "Start" gives "Start", and
        /// both null gives an empty string.
        /// </summary>
        private static string GetUiTextEntryName(UiTextEntry entry)
        {
            if (entry == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(entry.Zh))
            {
                return entry.Zh;
            }

            return entry.En ?? string.Empty;
        }

        private void EnsureBuiltInUiTextResources()
        {
            foreach (KeyValuePair<string, string> pair in UiTextZh)
            {
                // Fallback chain: missing English takes the Chinese text, and missing Portuguese
                // takes the resolved English. A key present only in UiTextZh therefore gets the
                // same text in all three languages.
                string en = UiTextEn.TryGetValue(pair.Key, out string enText) ? enText : pair.Value;
                string pt = UiTextPt.TryGetValue(pair.Key, out string ptText) ? ptText : en;
                AddUiTextDefault(pair.Key, pair.Value, en, pt);
            }
        }
    }
}
