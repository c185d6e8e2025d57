/*
 * Converts program-operation parameter text into the byte codes of a binary program image, turns
 * stored parameter values back into editor display text, and rebuilds operation models from
 * records in such an image. The TryEncode and TryParse methods accept several spellings (English
 * words, Chinese words, prefixed or bare numbers) and report failure through a false result and an
 * error text instead of throwing. The display methods mostly reuse the same parsers, in the same
 * order, so a value is shown as what it would encode to. Records share a four-byte header and keep
 * little-endian payload fields from offset 4, and several Parse*Record methods choose between a
 * shorter and a longer layout by record size. Multi-axis interpolation mode limits motors to 4-7
 * in both the option lists and validation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using OpenCvSharp;

namespace VisionPickPlace
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// True for the canonical close-state text, for text starting with "XSTATE_CLOSE" followed
        /// by a space or "(", or for a bare "STATE_CLOSE". Matching is case-insensitive after
        /// trimming, so "xstate_close(X3)" matches.
        /// </summary>
        private static bool IsProgramXStateCloseText(string value)
        {
            string trimmed = value.Trim();
            return string.Equals(trimmed, ProgramXStateCloseText, StringComparison.OrdinalIgnoreCase) ||
                   trimmed.StartsWith("XSTATE_CLOSE ", StringComparison.OrdinalIgnoreCase) ||
                   trimmed.StartsWith("XSTATE_CLOSE(", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(trimmed, "STATE_CLOSE", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Open-state counterpart of IsProgramXStateCloseText, with the same prefix, trimming and
        /// case rules applied to the "XSTATE_OPEN" and "STATE_OPEN" spellings.
        /// </summary>
        private static bool IsProgramXStateOpenText(string value)
        {
            string trimmed = value.Trim();
            return string.Equals(trimmed, ProgramXStateOpenText, StringComparison.OrdinalIgnoreCase) ||
                   trimmed.StartsWith("XSTATE_OPEN ", StringComparison.OrdinalIgnoreCase) ||
                   trimmed.StartsWith("XSTATE_OPEN(", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(trimmed, "STATE_OPEN", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Maps a condition-input text to one byte by trying forms in a fixed order: false literals
        /// and open state, true literals and close state, X inputs, "COUNTER n", "TASK_FLAG n",
        /// then any variable form. The first form that matches decides the result, so this order
        /// settles text that more than one form would accept.
        /// </summary>
        private static bool TryEncodeProgramInputIndex(string text, out byte inputIndex, out string error)
        {
            string trimmed = text.Trim();
            // The open state counts as false and the close state as true, so "XSTATE_OPEN" encodes
            // the same as "0".
            if (string.Equals(trimmed, "0", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "False", StringComparison.OrdinalIgnoreCase) ||
                IsProgramXStateOpenText(trimmed))
            {
                inputIndex = ProgramValueFalseIndex;
                error = string.Empty;
                return true;
            }

            if (string.Equals(trimmed, "1", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "True", StringComparison.OrdinalIgnoreCase) ||
                IsProgramXStateCloseText(trimmed))
            {
                inputIndex = ProgramValueTrueIndex;
                error = string.Empty;
                return true;
            }

            // State texts that begin with X were consumed above. Here "X" plus digits in the range
            // 0-39 gives that index directly.
            if (TryParseProgramXInputIndex(trimmed, out byte xInputIndex))
            {
                inputIndex = xInputIndex;
                error = string.Empty;
                return true;
            }

            // Counters 0-9 sit right after the X inputs, e.g. "COUNTER 3" gives X_IO_STATUS_COUNT
            // + 3. "COUNTER 12" fails here but can still succeed below, because
            // TryParseProgramVariableIndex also accepts a "COUNTER" prefix.
            if (trimmed.StartsWith("COUNTER ", StringComparison.OrdinalIgnoreCase) &&
                byte.TryParse(trimmed.Substring("COUNTER ".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out byte counterIndex) &&
                counterIndex < 10)
            {
                inputIndex = (byte)(X_IO_STATUS_COUNT + counterIndex);
                error = string.Empty;
                return true;
            }

            // Task flags 0-9 use the fixed base 50, so "TASK_FLAG 4" encodes as 54. The space is
            // required: "TASK_FLAG4" matches no branch and fails.
            if (trimmed.StartsWith("TASK_FLAG ", StringComparison.OrdinalIgnoreCase) &&
                byte.TryParse(trimmed.Substring("TASK_FLAG ".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out byte taskFlagIndex) &&
                taskFlagIndex < 10)
            {
                inputIndex = (byte)(50 + taskFlagIndex);
                error = string.Empty;
                return true;
            }

            // Variables, bare numbers included, share the range after the X inputs, so "5", "VAR
            // 5" and "变量5" all give X_IO_STATUS_COUNT + 5.
            if (TryParseProgramVariableIndex(trimmed, out byte variableIndex))
            {
                inputIndex = (byte)(X_IO_STATUS_COUNT + variableIndex);
                error = string.Empty;
                return true;
            }

            // The error quotes the untrimmed text as the caller passed it.
            inputIndex = 0;
            error = "input_index invalid: " + text;
            return false;
        }

        /// <summary>
        /// Accepts "X" or "x" followed by at least one digit and reads only that leading digit run,
        /// so "X12 sensor" gives 12. The range is fixed at 0-39 here, and a number too large for a
        /// byte, such as "X300", fails.
        /// </summary>
        private static bool TryParseProgramXInputIndex(string text, out byte xIndex)
        {
            xIndex = 0;
            string trimmed = text.Trim();
            if (!trimmed.StartsWith("X", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            int digitsStart = 1;
            int digitsEnd = digitsStart;
            while (digitsEnd < trimmed.Length && char.IsDigit(trimmed[digitsEnd]))
            {
                digitsEnd++;
            }

            return digitsEnd > digitsStart &&
                   byte.TryParse(trimmed.Substring(digitsStart, digitsEnd - digitsStart), NumberStyles.Integer, CultureInfo.InvariantCulture, out xIndex) &&
                   xIndex <= 39;
        }

        /// <summary>
        /// Accepts an optional leading "M" and then a leading digit run in the range 0-7, so "M3",
        /// "3" and "3 axis" all give 3. "Y3" fails because it has no digit at the start.
        /// </summary>
        private static bool TryParseProgramIndexerMotorTarget(string text, out byte motorIndex)
        {
            motorIndex = 0;
            string trimmed = text.Trim();
            if (trimmed.StartsWith("M", StringComparison.OrdinalIgnoreCase))
            {
                trimmed = trimmed.Substring(1);
            }

            int digitCount = 0;
            while (digitCount < trimmed.Length && char.IsDigit(trimmed[digitCount]))
            {
                digitCount++;
            }

            return digitCount > 0 &&
                   byte.TryParse(trimmed.Substring(0, digitCount), NumberStyles.Integer, CultureInfo.InvariantCulture, out motorIndex) &&
                   motorIndex <= 7;
        }

        /// <summary>
        /// Target type 0 is a motor and type 1 is a Y output. The motor form is tried first, so a
        /// bare 0-7 is always a motor, while a bare 10 fails the motor range and is then tried as a
        /// Y output.
        /// </summary>
        private static bool TryEncodeProgramIndexerTarget(string text, out byte targetType, out byte targetIndex)
        {
            if (TryParseProgramIndexerMotorTarget(text, out byte motorIndex))
            {
                targetType = 0;
                targetIndex = motorIndex;
                return true;
            }

            if (TryParseProgramYOutputIndex(text, out byte yIndex))
            {
                targetType = 1;
                targetIndex = yIndex;
                return true;
            }

            targetType = 0;
            targetIndex = 0;
            return false;
        }

        /// <summary>
        /// Accepts a bare number or "Y"/"y" followed by a leading digit run, and the result must be
        /// below Y_IO_STATUS_COUNT.
        /// </summary>
        private static bool TryParseProgramYOutputIndex(string text, out byte yIndex)
        {
            yIndex = 0;
            string trimmed = text.Trim();
            // Only text that is wholly a number passes here. "Y5" fails this parse and is handled
            // by the prefix path below.
            if (byte.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out yIndex))
            {
                return yIndex < Y_IO_STATUS_COUNT;
            }

            if (!trimmed.StartsWith("Y", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            int digitsStart = 1;
            int digitsEnd = digitsStart;
            while (digitsEnd < trimmed.Length && char.IsDigit(trimmed[digitsEnd]))
            {
                digitsEnd++;
            }

            return digitsEnd > digitsStart &&
                   byte.TryParse(trimmed.Substring(digitsStart, digitsEnd - digitsStart), NumberStyles.Integer, CultureInfo.InvariantCulture, out yIndex) &&
                   yIndex < Y_IO_STATUS_COUNT;
        }

        /// <summary>
        /// Encodes an output level. The numbers 0 and 1 pass through unchanged, any number above 1
        /// returns false, close words (the Chinese forms, CLOSE, CLOSED, ON and close-state texts)
        /// give 0, and open words give 1.
        /// </summary>
        private static bool TryEncodeProgramIoValue(string text, out byte value)
        {
            string trimmed = text.Trim();
            if (byte.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value <= 1;
            }

            if (string.Equals(trimmed, "闭合", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "閉合", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "CLOSE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "CLOSED", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "ON", StringComparison.OrdinalIgnoreCase) ||
                IsProgramXStateCloseText(trimmed))
            {
                value = 0;
                return true;
            }

            if (string.Equals(trimmed, "断开", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "斷開", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "OPEN", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "OFF", StringComparison.OrdinalIgnoreCase) ||
                IsProgramXStateOpenText(trimmed))
            {
                value = 1;
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Accepts a bare number, or one prefix from the list followed by optional whitespace and
        /// digits. The result must be below ProgramVariableCount.
        /// </summary>
        private static bool TryParseProgramVariableIndex(string text, out byte variableIndex)
        {
            variableIndex = 0;
            string trimmed = text.Trim();
            if (byte.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out variableIndex))
            {
                return variableIndex < ProgramVariableCount;
            }

            // "Variable" is checked before "VAR" because a case-insensitive "VAR" also matches
            // "Variable 3". The digit scan would then stop at "iable" and fail.
            foreach (string prefix in new[] { "变量", "Variable", "VAR", "COUNTER" })
            {
                if (!trimmed.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                int start = prefix.Length;
                while (start < trimmed.Length && char.IsWhiteSpace(trimmed[start]))
                {
                    start++;
                }

                int end = start;
                while (end < trimmed.Length && char.IsDigit(trimmed[end]))
                {
                    end++;
                }

                // The first prefix that matches decides the outcome, and later prefixes are not
                // tried even when this one fails to yield a number.
                return end > start &&
                       byte.TryParse(trimmed.Substring(start, end - start), NumberStyles.Integer, CultureInfo.InvariantCulture, out variableIndex) &&
                       variableIndex < ProgramVariableCount;
            }

            return false;
        }

        /// <summary>
        /// Encodes compare_source into a source code plus either an input index or a manual value.
        /// Codes 0 and 1 mean close and open state, ProgramCompareSourceValueIndex means compare
        /// with the input in compareIndex, and 2 means compare with compareValue.
        /// </summary>
        private static bool TryEncodeProgramCompareSource(ProgramOperationRowModel model, out byte compareSource, out byte compareIndex, out uint compareValue, out string error)
        {
            // An unset source defaults to "STATE_CLOSE", which IsProgramXStateCloseText accepts,
            // so it encodes as code 0.
            string compareSourceText = GetProgramParam(model, "compare_source", "STATE_CLOSE").Trim();
            compareIndex = 0;
            compareValue = 0;
            // State texts are tested before TryEncodeProgramInputIndex because that method would
            // map them to the false or true index under the value-index code.
            if (IsProgramXStateCloseText(compareSourceText))
            {
                compareSource = 0;
                error = string.Empty;
                return true;
            }

            if (IsProgramXStateOpenText(compareSourceText))
            {
                compareSource = 1;
                error = string.Empty;
                return true;
            }

            // Boolean literals, X inputs, counters, task flags and variables all land here.
            // inputError is dropped because the manual branch and the final error cover failure.
            if (TryEncodeProgramInputIndex(compareSourceText, out byte encodedInputIndex, out string inputError))
            {
                compareSource = ProgramCompareSourceValueIndex;
                compareIndex = encodedInputIndex;
                error = string.Empty;
                return true;
            }

            if (string.Equals(compareSourceText, "MANUAL_VALUE", StringComparison.OrdinalIgnoreCase) ||
                IsJumpIfInputManualValueText(compareSourceText))
            {
                compareSource = 2;
                // The boolean form is tried first, so "True" gives 1. Other text falls through to
                // TryGetUInt32Param, whose error becomes this method's error.
                if (TryParseProgramBooleanValue(GetProgramParam(model, "compare_value", "0"), out bool booleanValue))
                {
                    compareValue = booleanValue ? 1u : 0;
                    error = string.Empty;
                    return true;
                }

                return TryGetUInt32Param(model, "compare_value", out compareValue, out error);
            }

            compareSource = 0;
            error = "compare_source invalid: " + compareSourceText;
            return false;
        }

        /// <summary>
        /// Only the exact operators are accepted after trimming, coded 0-5 in the order =, &lt;,
        /// &gt;, &lt;=, &gt;=, &lt;&gt;. Forms such as "==" or "!=" return false.
        /// </summary>
        private static bool TryEncodeProgramCondition(string text, out byte condition, out string error)
        {
            switch (text.Trim())
            {
                case "=":
                    condition = 0;
                    error = string.Empty;
                    return true;
                case "<":
                    condition = 1;
                    error = string.Empty;
                    return true;
                case ">":
                    condition = 2;
                    error = string.Empty;
                    return true;
                case "<=":
                    condition = 3;
                    error = string.Empty;
                    return true;
                case ">=":
                    condition = 4;
                    error = string.Empty;
                    return true;
                case "<>":
                    condition = 5;
                    error = string.Empty;
                    return true;
                default:
                    condition = 0;
                    error = "condition invalid: " + text;
                    return false;
            }
        }

        /// <summary>
        /// "=" stores PROGRAM_VAR_MODE_SET, "+" stores 1 and "-" stores 2. Anything else, "+="
        /// included, fails.
        /// </summary>
        private static bool TryEncodeVarAssignMode(string text, out byte mode, out string error)
        {
            switch (text.Trim())
            {
                case "=":
                    mode = PROGRAM_VAR_MODE_SET;
                    error = string.Empty;
                    return true;
                case "+":
                    mode = 1;
                    error = string.Empty;
                    return true;
                case "-":
                    mode = 2;
                    error = string.Empty;
                    return true;
                default:
                    mode = 0;
                    error = "assign_mode invalid: " + text;
                    return false;
            }
        }

        /// <summary>
        /// Multi-axis interpolation mode offers only motors 4-7; other modes offer 0-7. This is the
        /// same range TryValidateProgramMotorIndex enforces.
        /// </summary>
        private IEnumerable<string> GetProgramMotorIndexOptions()
        {
            bool multiAxisMode = IsMultiAxisInterpolationMode();
            int firstMotor = multiAxisMode ? 4 : 0;
            int count = multiAxisMode ? 4 : 8;
            return Enumerable.Range(firstMotor, count).Select(GetMotorDisplayText);
        }

        /// <summary>
        /// Falls back to the first allowed motor when the value does not parse or is not allowed,
        /// e.g. "M2" in multi-axis mode shows as motor 4. This keeps the editor value inside the
        /// option list.
        /// </summary>
        private string GetProgramMotorIndexEditorValue(string value)
        {
            bool multiAxisMode = IsMultiAxisInterpolationMode();
            if (!TryParseProgramIndexerMotorTarget(value, out byte motorIndex) ||
                motorIndex >= 8 ||
                (multiAxisMode && motorIndex < 4))
            {
                return GetMotorDisplayText(multiAxisMode ? 4 : 0);
            }

            return GetMotorDisplayText(motorIndex);
        }

        /// <summary>
        /// Options run in this order: close state, open state, the literals "0" and "1", each X
        /// input, then the variable options.
        /// </summary>
        private IEnumerable<string> GetProgramInputIndexOptions()
        {
            return new[] { GetProgramXStateCloseDisplayText(), GetProgramXStateOpenDisplayText(), "0", "1" }
                .Concat(Enumerable.Range(0, X_IO_STATUS_COUNT).Select(i => GetXInputDisplayText(i))
                .Concat(GetProgramVariableOptions()));
        }

        private IEnumerable<string> GetProgramXInputIndexOptions()
        {
            return Enumerable.Range(0, X_IO_STATUS_COUNT).Select(GetXInputDisplayText);
        }

        /// <summary>
        /// Motors come before outputs, the same order TryEncodeProgramIndexerTarget tries them in.
        /// </summary>
        private IEnumerable<string> GetProgramIndexerTargetOptions()
        {
            return GetProgramMotorIndexOptions().Concat(GetProgramOutputIndexOptions());
        }

        private string GetProgramXStateCloseDisplayText()
        {
            return ProgramXStateCloseText;
        }

        private string GetProgramXStateOpenDisplayText()
        {
            return ProgramXStateOpenText;
        }

        /// <summary>
        /// Normalizes stored input-index text to the matching option text. State texts are checked
        /// first, and anything not handled here, counter and flag forms included, goes to
        /// GetProgramVariableDisplayValue.
        /// </summary>
        private string GetProgramInputIndexDisplayValue(string value)
        {
            string trimmed = value.Trim();
            if (IsProgramXStateCloseText(trimmed))
            {
                return GetProgramXStateCloseDisplayText();
            }

            if (IsProgramXStateOpenText(trimmed))
            {
                return GetProgramXStateOpenDisplayText();
            }

            if (string.Equals(trimmed, "0", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "False", StringComparison.OrdinalIgnoreCase))
            {
                return "0";
            }

            if (string.Equals(trimmed, "1", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "True", StringComparison.OrdinalIgnoreCase))
            {
                return "1";
            }

            // The untrimmed value is passed here, and TryParseProgramXInputIndex trims it itself.
            if (TryParseProgramXInputIndex(value, out byte xInputIndex))
            {
                return GetXInputDisplayText(xInputIndex);
            }

            return GetProgramVariableDisplayValue(value);
        }

        private IEnumerable<string> GetProgramOutputIndexOptions()
        {
            return Enumerable.Range(0, Y_IO_STATUS_COUNT).Select(GetProgramOutputIndexDisplayText);
        }

        private string GetProgramOutputIndexDisplayText(int index)
        {
            return GetYOutputDisplayText(index);
        }

        private string GetProgramIndexerTargetDisplayValue(string value)
        {
            string trimmed = value.Trim();
            // Motor is tried before Y, in the encode order, so a bare "3" is displayed as the
            // motor 3 that it encodes as.
            if (TryParseProgramIndexerMotorTarget(trimmed, out byte motorIndex))
            {
                return GetMotorDisplayText(motorIndex);
            }

            if (TryParseProgramYOutputIndex(trimmed, out byte yIndex))
            {
                return GetProgramOutputIndexDisplayText(yIndex);
            }

            return trimmed;
        }

        /// <summary>
        /// Text that does not parse is returned unchanged, so the editor keeps showing what was
        /// stored.
        /// </summary>
        private string GetProgramOutputIndexDisplayValue(string value)
        {
            if (!TryParseProgramYOutputIndex(value, out byte outputIndex))
            {
                return value;
            }

            return GetProgramOutputIndexDisplayText(outputIndex);
        }

        /// <summary>
        /// Shows the encoded level rather than the typed word: 0 shows as Close and 1 as Open, so
        /// "ON", which encodes as 0, displays as Close.
        /// </summary>
        private string GetProgramIoValueDisplayValue(string value)
        {
            if (!TryEncodeProgramIoValue(value, out byte numericValue))
            {
                return value;
            }

            return numericValue == 0 ? LocalText("闭合", "Close") : LocalText("断开", "Open");
        }

        /// <summary>
        /// Follows the encode order: states, boolean literals, counters, task flags, and then
        /// variable text.
        /// </summary>
        private string GetProgramCompareSourceDisplayValue(string value)
        {
            string trimmed = value.Trim();
            if (IsProgramXStateCloseText(trimmed))
            {
                return GetProgramXStateCloseDisplayText();
            }

            if (IsProgramXStateOpenText(trimmed))
            {
                return GetProgramXStateOpenDisplayText();
            }

            if (string.Equals(trimmed, "0", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "1", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "False", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(trimmed, "True", StringComparison.OrdinalIgnoreCase))
            {
                return GetProgramInputIndexDisplayValue(trimmed);
            }

            // "COUNTER n" shows as the text for variable n, and here n is bounded by
            // ProgramVariableCount.
            if (trimmed.StartsWith("COUNTER ", StringComparison.OrdinalIgnoreCase) &&
                byte.TryParse(trimmed.Substring("COUNTER ".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out byte counterSourceIndex) &&
                counterSourceIndex < ProgramVariableCount)
            {
                return GetProgramVariableDisplayText(counterSourceIndex);
            }

            // "TASK_FLAG n" shows as the text for variable n + 10, so "TASK_FLAG 2" shows as
            // variable 12.
            if (trimmed.StartsWith("TASK_FLAG ", StringComparison.OrdinalIgnoreCase) &&
                byte.TryParse(trimmed.Substring("TASK_FLAG ".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out byte taskFlagSourceIndex) &&
                taskFlagSourceIndex < 10)
            {
                return GetProgramVariableDisplayText(taskFlagSourceIndex + 10);
            }

            return GetProgramVariableDisplayValue(trimmed);
        }

        /// <summary>
        /// For a manual source this shows the raw compare_value, and for any other source it shows
        /// the source in display form. An unset source defaults to ProgramXStateCloseText.
        /// </summary>
        private string GetJumpIfInputValue2DisplayValue(ProgramOperationRowModel model)
        {
            string compareSource = GetProgramParam(model, "compare_source", ProgramXStateCloseText);
            // Like TryEncodeProgramCompareSource, this accepts the manual value's localised
            // aliases as well as "MANUAL_VALUE".
            if (IsJumpIfInputManualValueText(compareSource))
            {
                return GetProgramParam(model, "compare_value", "0");
            }

            return GetProgramCompareSourceDisplayValue(compareSource);
        }

        /// <summary>
        /// Gives the same result as GetJumpIfInputValue2DisplayValue and is used to fill the editor
        /// cell.
        /// </summary>
        private string GetJumpIfInputValue2EditorValue(ProgramOperationRowModel model)
        {
            string compareSource = GetProgramParam(model, "compare_source", ProgramXStateCloseText);
            return IsJumpIfInputManualValueText(compareSource)
                ? GetProgramParam(model, "compare_value", "0")
                : GetProgramCompareSourceDisplayValue(compareSource);
        }

        /// <summary>
        /// Recognizes the manual-value source by its canonical text, a Chinese form, "MANUAL_VALUE"
        /// or "Manual Input", case-insensitive after trimming.
        /// </summary>
        private static bool IsJumpIfInputManualValueText(string text)
        {
            string trimmed = text.Trim();
            return string.Equals(trimmed, ProgramJumpIfManualValueText, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(trimmed, "手動輸入", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(trimmed, "MANUAL_VALUE", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(trimmed, "Manual Input", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Needs a non-empty run made only of digits. Together with NumberStyles.None this rejects
        /// signs, spaces and separators, and values above 4294967295 fail. "-1", "1 000" and "" all
        /// return false with value 0.
        /// </summary>
        private static bool TryParseJumpIfInputManualValue(string text, out uint value)
        {
            string trimmed = text.Trim();
            value = 0;
            return trimmed.Length > 0 &&
                   trimmed.All(char.IsDigit) &&
                   uint.TryParse(trimmed, NumberStyles.None, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// The motor must be in 0-7, and in multi-axis mode in 4-7. operationName is placed into
        /// the error text.
        /// </summary>
        private bool TryValidateProgramMotorIndex(byte motorIndex, string operationName, out string error)
        {
            if (motorIndex >= 8)
            {
                error = operationName + " motor 必须在 0-7 之间";
                return false;
            }

            if (IsMultiAxisInterpolationMode() && motorIndex < 4)
            {
                error = "启用CNC多轴插补时，" + operationName + " 不能使用 motor 0-3";
                return false;
            }

            error = string.Empty;
            return true;
        }

        /// <summary>
        /// The text is upper-cased first, so "cw" and "Ccw" are accepted. 0 means CW and 1 means
        /// CCW.
        /// </summary>
        private static bool TryEncodeArcDirection(string text, out byte direction, out string error)
        {
            string normalized = text.Trim().ToUpperInvariant();
            switch (normalized)
            {
                case "CW":
                case "0":
                    direction = 0;
                    error = string.Empty;
                    return true;
                case "CCW":
                case "1":
                    direction = 1;
                    error = string.Empty;
                    return true;
                default:
                    direction = 0;
                    error = "direction invalid: " + text;
                    return false;
            }
        }
        /// <summary>
        /// Writes the four-byte header: the opcode, the record size as one byte (so at most 255)
        /// and a zero 16-bit word. The payload that the Parse*Record methods read starts at offset
        /// 4.
        /// </summary>
        private static void AppendRecordHeader(List<byte> buffer, byte opCode, byte recordSize)
        {
            buffer.Add(opCode);
            buffer.Add(recordSize);
            AppendUInt16LE(buffer, 0);
        }

        /// <summary>
        /// Writes the low byte first, so 0x1234 appends 0x34 and then 0x12.
        /// </summary>
        private static void AppendUInt16LE(List<byte> buffer, ushort value)
        {
            buffer.Add((byte)(value & 0xFF));
            buffer.Add((byte)((value >> 8) & 0xFF));
        }

        private static void AppendUInt32LE(List<byte> buffer, uint value)
        {
            buffer.Add((byte)(value & 0xFF));
            buffer.Add((byte)((value >> 8) & 0xFF));
            buffer.Add((byte)((value >> 16) & 0xFF));
            buffer.Add((byte)((value >> 24) & 0xFF));
        }

        /// <summary>
        /// Reverses AppendUInt16LE. The caller must make sure two bytes exist at offset, since no
        /// bounds are checked.
        /// </summary>
        private static ushort ParseUInt16Le(byte[] buffer, int offset)
        {
            return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
        }

        /// <summary>
        /// The bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678. The upper bytes are cast to uint
        /// before shifting, so the result stays unsigned.
        /// </summary>
        private static uint ParseUInt32Le(byte[] buffer, int offset)
        {
            return buffer[offset] |
                   ((uint)buffer[offset + 1] << 8) |
                   ((uint)buffer[offset + 2] << 16) |
                   ((uint)buffer[offset + 3] << 24);
        }

        /// <summary>
        /// Reads io_index and io_value as single bytes at payload offsets 4 and 5 and stores them
        /// as plain numbers. TryParseProgramYOutputIndex and TryEncodeProgramIoValue accept that
        /// numeric form.
        /// </summary>
        private static ProgramOperationRowModel ParseIoWriteRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("IO_WRITE");
            model.Parameters["io_index"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            model.Parameters["io_value"] = image[offset + 5].ToString(CultureInfo.InvariantCulture);
            return model;
        }

        private static ProgramOperationRowModel ParseDelayRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("DELAY_MS");
            model.Parameters["delay_ms"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            return model;
        }

        private static ProgramOperationRowModel ParseMovePointIdRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("MOVE_POINT_ID");
            model.Parameters["point_index"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            return model;
        }

        private static ProgramOperationRowModel ParsePickPlaceRecord(byte[] image, int offset, int recordSize)
        {
            // A record shorter than 28 bytes (the header plus six uint32 fields) holds only a
            // point index and is rebuilt as MOVE_POINT_ID, not PICK_PLACE.
            if (recordSize < 28)
            {
                ProgramOperationRowModel legacyModel = CreateDefaultProgramOperationModel("MOVE_POINT_ID");
                legacyModel.Parameters["point_index"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
                return legacyModel;
            }

            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("PICK_PLACE");
            // Point indexes can carry the variable flag, so they go through
            // FormatProgramPointIndexParam instead of plain formatting.
            model.Parameters["pick_point_index"] = FormatProgramPointIndexParam(ParseUInt32Le(image, offset + 4));
            model.Parameters["place_point_index"] = FormatProgramPointIndexParam(ParseUInt32Le(image, offset + 8));
            model.Parameters["safe_z"] = ParseUInt32Le(image, offset + 12).ToString(CultureInfo.InvariantCulture);
            // Here io_index is read as a full uint32, unlike the single byte in an IO_WRITE
            // record.
            model.Parameters["io_index"] = ParseUInt32Le(image, offset + 16).ToString(CultureInfo.InvariantCulture);
            model.Parameters["io_open_delay_ms"] = ParseUInt32Le(image, offset + 20).ToString(CultureInfo.InvariantCulture);
            model.Parameters["io_close_delay_ms"] = ParseUInt32Le(image, offset + 24).ToString(CultureInfo.InvariantCulture);
            return model;
        }

        /// <summary>
        /// When ProgramPointIndexVariableFlag is set, the masked bits name a variable and come back
        /// as "变量" plus the number, a prefix that TryParseProgramVariableIndex accepts. Otherwise
        /// the value is written as plain decimal.
        /// </summary>
        private static string FormatProgramPointIndexParam(uint encodedValue)
        {
            if ((encodedValue & ProgramPointIndexVariableFlag) != 0)
            {
                uint variableIndex = encodedValue & ProgramPointIndexVariableMask;
                return "变量" + variableIndex.ToString(CultureInfo.InvariantCulture);
            }

            return encodedValue.ToString(CultureInfo.InvariantCulture);
        }

        private static ProgramOperationRowModel ParseMoveXyzRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("MOVE_XYZR");
            // The coordinates are read as signed, so negative values come back correctly;
            // 0xFFFFFFFF becomes "-1".
            model.Parameters["x"] = ((int)ParseUInt32Le(image, offset + 4)).ToString(CultureInfo.InvariantCulture);
            model.Parameters["y"] = ((int)ParseUInt32Le(image, offset + 8)).ToString(CultureInfo.InvariantCulture);
            model.Parameters["z"] = ((int)ParseUInt32Le(image, offset + 12)).ToString(CultureInfo.InvariantCulture);
            // Reads the size byte from the header at offset + 1. r is present only in records of
            // at least 20 bytes, the header plus four fields.
            if (image[offset + 1] >= 20)
            {
                model.Parameters["r"] = ((int)ParseUInt32Le(image, offset + 16)).ToString(CultureInfo.InvariantCulture);
            }

            return model;
        }

        private static ProgramOperationRowModel ParseMoveRelativeRecord(byte[] image, int offset, int recordSize)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("MOVE_RELATIVE");
            // A record of 16 bytes or more uses the xyz layout, with r present from 20 bytes.
            // Smaller records hold an axis byte, a direction byte and a uint32 step count at
            // offset 8, and that model is then passed through NormalizeProgramOperationModel.
            if (recordSize >= 16)
            {
                model.Parameters["x"] = ((int)ParseUInt32Le(image, offset + 4)).ToString(CultureInfo.InvariantCulture);
                model.Parameters["y"] = ((int)ParseUInt32Le(image, offset + 8)).ToString(CultureInfo.InvariantCulture);
                model.Parameters["z"] = ((int)ParseUInt32Le(image, offset + 12)).ToString(CultureInfo.InvariantCulture);
                if (recordSize >= 20)
                {
                    model.Parameters["r"] = ((int)ParseUInt32Le(image, offset + 16)).ToString(CultureInfo.InvariantCulture);
                }

                return model;
            }

            model.Parameters["axis"] = image[offset + 4].ToString(CultureInfo.InvariantCulture);
            model.Parameters["direction"] = image[offset + 5].ToString(CultureInfo.InvariantCulture);
            model.Parameters["steps"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            NormalizeProgramOperationModel(model);
            return model;
        }

        private static ProgramOperationRowModel ParseArcXyRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("ARC_XY");
            // x, y and z are kept unsigned, while the i and j centre offsets are read as signed.
            model.Parameters["x"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            model.Parameters["y"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            model.Parameters["z"] = ParseUInt32Le(image, offset + 12).ToString(CultureInfo.InvariantCulture);
            model.Parameters["i"] = ((int)ParseUInt32Le(image, offset + 16)).ToString(CultureInfo.InvariantCulture);
            model.Parameters["j"] = ((int)ParseUInt32Le(image, offset + 20)).ToString(CultureInfo.InvariantCulture);
            // The direction byte follows five uint32 fields, at offset 24.
            model.Parameters["direction"] = DecodeArcDirection(image[offset + 24]);
            return model;
        }

        private static ProgramOperationRowModel ParseHomeRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("HOME");
            // A single mask byte is decoded by DecodeHomeAxisMask.
            model.Parameters["axis_mask"] = DecodeHomeAxisMask(image[offset + 4]);
            return model;
        }

        private static ProgramOperationRowModel ParseResetAxisRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("RESET_AXIS");
            model.Parameters["axis"] = DecodeResetAxis(image[offset + 4]);
            return model;
        }

        private static ProgramOperationRowModel ParseSetSpeedHzRecord(byte[] image, int offset, int recordSize)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("SET_SPEED_HZ");
            model.Parameters["speed_hz"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            // The trailing fields are optional and grow with record size (12, 16 and 20 bytes).
            // Fields missing from a shorter record stay as CreateDefaultProgramOperationModel set
            // them.
            if (recordSize >= 12)
            {
                model.Parameters["accel_steps_s2"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            }

            if (recordSize >= 16)
            {
                model.Parameters["arc_speed_hz"] = ParseUInt32Le(image, offset + 12).ToString(CultureInfo.InvariantCulture);
            }

            if (recordSize >= 20)
            {
                model.Parameters["arc_accel_steps_s2"] = ParseUInt32Le(image, offset + 16).ToString(CultureInfo.InvariantCulture);
            }

            return model;
        }

        private static ProgramOperationRowModel ParseRoiOffsetRequestRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("REQUEST_ROI_OFFSET");
            model.Parameters["roi_id"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            return model;
        }

        private static ProgramOperationRowModel ParseOffsetCompensationRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("OFFSET_COMPENSATION");
            model.Parameters["roi_id"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            // The axis byte follows the roi id, at offset 8.
            model.Parameters["axis"] = DecodeResetAxis(image[offset + 8]);
            return model;
        }

        private static ProgramOperationRowModel ParseEllipseXyRecord(byte[] image, int offset)
        {
            // z and both radii are unsigned, while the centre offsets and the rotation angle are
            // read as signed.
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("ELLIPSE_XY");
            model.Parameters["z"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            model.Parameters["i"] = ((int)ParseUInt32Le(image, offset + 8)).ToString(CultureInfo.InvariantCulture);
            model.Parameters["j"] = ((int)ParseUInt32Le(image, offset + 12)).ToString(CultureInfo.InvariantCulture);
            model.Parameters["major_radius"] = ParseUInt32Le(image, offset + 16).ToString(CultureInfo.InvariantCulture);
            model.Parameters["minor_radius"] = ParseUInt32Le(image, offset + 20).ToString(CultureInfo.InvariantCulture);
            model.Parameters["rotation_angle_x1000"] = ((int)ParseUInt32Le(image, offset + 24)).ToString(CultureInfo.InvariantCulture);
            // The direction byte comes after seven uint32 fields (offset 28), so a full record is 32
            // bytes, the size the encoder writes.
            model.Parameters["direction"] = DecodeArcDirection(image[offset + 28]);
            return model;
        }

        private static ProgramOperationRowModel ParseMoveXyzWithOffsetRecord(byte[] image, int offset)
        {
            ProgramOperationRowModel model = CreateDefaultProgramOperationModel("MOVE_XYZ_WITH_OFFSET");
            model.Parameters["point_index"] = ParseUInt32Le(image, offset + 4).ToString(CultureInfo.InvariantCulture);
            model.Parameters["roi_id"] = ParseUInt32Le(image, offset + 8).ToString(CultureInfo.InvariantCulture);
            // A single option byte at offset 12 is decoded by DecodeMoveXyzWithOffsetOption.
            model.Parameters["offset_option"] = DecodeMoveXyzWithOffsetOption(image[offset + 12]);
            return model;
        }
    }
}
