/*
 * Computes the hint code shown for a candidate: the item's code-table code with the positions
 * already typed removed. Results are empty for non-MaBiaoItem items and FirstLoad items, and when
 * hints are disabled.
 */
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace VelmeRix.Maui
{
    internal class MbItemTools
    {
        /// <summary>
        /// 计算编码
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string ComputeCode(BaseItem item)
        {
            string code = string.Empty;
            if (item is MaBiaoItem zi)
            {
                code = zi.Code;
            }
            string curentinput = ImeEngine.Current.CurrentText;
            if (ImeEngine.Current.FirstCharIsLeadKey == true && string.IsNullOrEmpty(curentinput) == false)
            {
                // Drops the lead marker so that positions line up with the code.
                curentinput = curentinput.Substring(1);
            }

            string hintcode = string.Empty;
            if (ConfigManager.Current.HintCodeLength != -1 && ConfigManager.Current.ImeMode <= 2 && curentinput != null)
            {

                // A HintCodeLength of 1 shows hints at any input length. A larger value waits
                // until the input reaches that length.
                if (ConfigManager.Current.HintCodeLength == 1 ||
                    curentinput.Length >= ConfigManager.Current.HintCodeLength)
                {
                    string inputstr = curentinput;
                    if (code != null)
                    {
                        code = code
                            .Replace("#固", "").Replace("$_", "").Replace("$!", "");
                    }

                    // Walks the input from the end so that each removal leaves lower indexes
                    // valid. Backtick positions are skipped. For example, input "ab" on code
                    // "abcd" gives "cd", and input "a`" gives "bcd".
                    for (int i = inputstr.Length - 1; i >= 0; i--)
                    {
                        if (inputstr[i] == '`')
                        {
                            continue;
                        }

                        if (code?.Length > i)
                        {
                            code = code.Remove(i, 1);
                        }
                    }

                    hintcode = code;
                }
            }

            if (item is MaBiaoItem mz)
            {
                if (mz.Type == CandidateItemType.FirstLoad)
                {
                    hintcode = string.Empty;
                }
            }
            return hintcode ?? string.Empty;
        }
    }
}
